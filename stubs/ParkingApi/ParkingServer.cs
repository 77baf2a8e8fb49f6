// Stand-in for the app's parking and fines server (see Program.cs).
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Json;

namespace ParkingApi
{
    public class Transaction
    {
        public string ServiceCode { get; set; }
        public string AbonentCode { get; set; }
        public decimal Amount { get; set; }
    }

    public class PaymentRequest
    {
        public string RegId { get; set; }
        public List<Transaction> Transactions { get; set; }
    }

    public class Configuration
    {
        public bool EnableAutoNotifications { get; set; }
        public bool EnableSMSCriticalNotifications { get; set; }
        public string PhoneNumber { get; set; } = string.Empty;
        public int City { get; set; }
        public string PersonalNumber { get; set; }
    }

    public class ConfigurationRequest
    {
        public string RegId { get; set; }
        public Configuration Configuration { get; set; }
    }

    public class Car
    {
        public int Id { get; set; }
        public string StateNumber { get; set; }
        public string TechPassportNumber { get; set; }
        public string Model { get; set; }
    }

    public class Customer
    {
        public bool Agreed { get; set; }
        public string NativeRegId { get; set; }
        public string Platform { get; set; }
        public string SoftVersion { get; set; }
        public List<Car> Cars { get; } = new List<Car>();
        public Configuration Configuration { get; set; } = new Configuration { City = 1, EnableAutoNotifications = true };
    }

    public class Fine
    {
        public string StateNumber { get; set; }
        public string PersonalNumber { get; set; }
        public string ReceiptNumber { get; set; }
        public int IssuedDaysAgo { get; set; }
        public int DaysLeft { get; set; }
        public string Status { get; set; }
        public bool Towed { get; set; }
        public bool IsVideo { get; set; }
        public string ViolationCode { get; set; }
        public decimal Amount { get; set; }
        public decimal PenaltyAmount { get; set; }
        public string PaymentServiceCode { get; set; }
        public string ProviderName { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public List<string> Images { get; set; }

        public DateTime Date => DateTime.Today.AddDays(-IssuedDaysAgo);
        public bool IsPaid => Status.StartsWith("გადახდილ");
        public bool IsOpen => !IsPaid && Status != "მუშავდება";
    }

    public class Permit
    {
        public string StateNumber { get; set; }
        public int ActivatedDaysAgo { get; set; }
        public int DaysLeft { get; set; }
        public string Period { get; set; }
        public double Amount { get; set; }
        public string GiftPermit { get; set; }
        public string PaymentServiceCode { get; set; }
        public string ProviderName { get; set; }
    }

    public class PermitType
    {
        public int City { get; set; }
        public string PaymentServiceCode { get; set; }
        public string CarType { get; set; }
        public string PeriodDescription { get; set; }
        public decimal Price { get; set; }
    }

    public class Data
    {
        public List<Fine> ParkFines { get; set; }
        public List<Fine> PatrolFines { get; set; }
        public List<Permit> Permits { get; set; }
        public List<PermitType> PermitTypes { get; set; }
    }

    /// <summary>The server's state: the data file, and the customers and payments kept in memory.</summary>
    public class Store
    {
        public Data Data { get; } = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        public ConcurrentDictionary<string, Customer> Customers { get; } = new ConcurrentDictionary<string, Customer>();
        public ConcurrentDictionary<string, PaymentRequest> Payments { get; } = new ConcurrentDictionary<string, PaymentRequest>();
        int _carId;

        public int NextCarId() => Interlocked.Increment(ref _carId);

        public static string Plate(string plate) => (plate ?? string.Empty).Replace(" ", "").Replace("-", "").ToUpperInvariant();

        public IEnumerable<Fine> ParkFines(string plate) => Data.ParkFines.Where(o => o.StateNumber == Plate(plate));

        public IEnumerable<Fine> PatrolFines(Customer customer, string plate) =>
            Data.PatrolFines.Where(o => o.StateNumber == Plate(plate) && o.PersonalNumber == customer.Configuration.PersonalNumber);

        public Permit Permit(string plate) => Data.Permits.FirstOrDefault(o => o.StateNumber == Plate(plate));

        /// <summary>Whole months since the plate's last fine of either kind; null for a plate never fined.</summary>
        public int? Level(string plate)
        {
            var dates = Data.ParkFines.Concat(Data.PatrolFines).Where(o => o.StateNumber == Plate(plate)).Select(o => o.Date).ToList();
            if (dates.Count == 0)
                return null;
            var last = dates.Max();
            var today = DateTime.Today;
            return (today.Year - last.Year) * 12 + today.Month - last.Month - (today.Day < last.Day ? 1 : 0);
        }
    }

    public static class ParkingServer
    {
        const string UnknownCustomer = "მომხმარებელი ვერ მოიძებნა";
        const string DuplicatePlate = "ეს ავტომობილი უკვე დამატებულია";
        const string UnknownCar = "ავტომობილი ვერ მოიძებნა";
        const string UnknownFine = "ჯარიმა ვერ მოიძებნა";
        const string NoTransactions = "გადასახდელი არაფერია";

        static object ok(object result = null, Configuration configuration = null, string redirectUrl = null) =>
            new { Success = true, ErrorCode = 0, UserMessage = (string)null, Result = result, Configuration = configuration, RedirectUrl = redirectUrl };

        static object refused(string message, int errorCode = 1) =>
            new { Success = false, ErrorCode = errorCode, UserMessage = message, Result = (object)null, Configuration = (Configuration)null, RedirectUrl = (string)null };

        static string date(DateTime value) => value.ToString("dd/MM/yyyy");

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton<Store>();
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();

            // The app writes some addresses with a doubled slash.
            app.Use((context, next) =>
            {
                context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value ?? "/", "/{2,}", "/"));
                return next();
            });
            app.UseRouting();

            string baseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";

            IResult withCustomer(string regId, Func<Customer, object> answer) =>
                Results.Json(regId != null && store.Customers.TryGetValue(regId, out var customer) ? answer(customer) : refused(UnknownCustomer));

            app.MapGet("/GetNewRegistrationId", (string softVersion) =>
            {
                var regId = Guid.NewGuid().ToString("N");
                store.Customers[regId] = new Customer { SoftVersion = softVersion };
                return Results.Json(new { RegistrationId = regId });
            });

            app.MapPost("/Default/AcceptCustomerAggrement", (string deviceToken) =>
                withCustomer(deviceToken, c => { c.Agreed = true; return ok(true); }));

            app.MapPost("/RegisterDevice", (string nativeRegId, string regId, string platform, string softVersion) =>
                withCustomer(regId, c =>
                {
                    c.NativeRegId = nativeRegId;
                    c.Platform = platform;
                    c.SoftVersion = softVersion;
                    return ok(true);
                }));

            app.MapGet("/default/CustomerAggrement", () => Results.Content(
                "<html><head><meta charset=\"utf-8\" /></head><body><h2>მომსახურების პირობები</h2>" +
                "<p>აპლიკაცია აჩვენებს თქვენი ავტომობილების ჯარიმებს და პარკირების ნებართვებს და გადახდის გვერდზე გადაგიყვანთ.</p></body></html>",
                "text/html; charset=utf-8"));

            app.MapGet("/CarInfo/GetCarsCoverData_Ver2", (string regId) => withCustomer(regId, c => ok(c.Cars.Select(car =>
            {
                var permit = store.Permit(car.StateNumber);
                return new
                {
                    car.Id,
                    car.StateNumber,
                    car.TechPassportNumber,
                    car.Model,
                    CTParkPenalties = store.ParkFines(car.StateNumber).Count(o => o.IsOpen),
                    PatrolPenalties = string.IsNullOrWhiteSpace(c.Configuration.PersonalNumber) ? (int?)null : store.PatrolFines(c, car.StateNumber).Count(o => !o.IsPaid),
                    CTParkPermitDaysLeft = permit?.DaysLeft,
                    Level = store.Level(car.StateNumber)?.ToString()
                };
            }).ToList())));

            app.MapPost("/Car/Add_Ver2", (string regId, string stateNumber, string techPassportNumber, string model) => withCustomer(regId, c =>
            {
                if (c.Cars.Any(o => Store.Plate(o.StateNumber) == Store.Plate(stateNumber)))
                    return refused(DuplicatePlate);
                c.Cars.Add(new Car { Id = store.NextCarId(), StateNumber = stateNumber, TechPassportNumber = techPassportNumber, Model = model });
                return ok(true);
            }));

            app.MapPost("/default/UpdateCustomerCar", (string regId, int carId, string stateNumber, string techPassportNumber, string model) => withCustomer(regId, c =>
            {
                var car = c.Cars.FirstOrDefault(o => o.Id == carId);
                if (car == null)
                    return refused(UnknownCar);
                car.StateNumber = stateNumber;
                car.TechPassportNumber = techPassportNumber;
                car.Model = model;
                return ok(true);
            }));

            app.MapPost("/default/DeleteCustomerCar", (string regId, int carId) =>
                withCustomer(regId, c => c.Cars.RemoveAll(o => o.Id == carId) > 0 ? ok(true) : refused(UnknownCar)));

            app.MapGet("/default/GetParkPenalties", (string regId, string carStateNumber) => withCustomer(regId, c =>
                ok(store.ParkFines(carStateNumber).Select(o => new
                {
                    o.ReceiptNumber,
                    Date = date(o.Date),
                    DateValue = o.Date,
                    o.Status,
                    o.Towed,
                    o.DaysLeft,
                    o.PaymentServiceCode,
                    o.ProviderName,
                    o.Amount,
                    AllAmount = o.Amount + o.PenaltyAmount
                }).ToList())));

            app.MapGet("/default/GetParkPenaltiy", (HttpRequest request, string regId, string violtionNumber) => withCustomer(regId, c =>
            {
                var fine = store.Data.ParkFines.FirstOrDefault(o => o.ReceiptNumber == violtionNumber);
                if (fine == null)
                    return refused(UnknownFine);
                return ok(new
                {
                    fine.ReceiptNumber,
                    Date = date(fine.Date),
                    DateValue = fine.Date,
                    fine.Towed,
                    Attributes = fine.Attributes.ToList(),
                    Images = fine.Images.Select(o => $"{baseUrl(request)}/photos/{o}").ToList(),
                    fine.Status,
                    fine.DaysLeft,
                    fine.Amount,
                    fine.PenaltyAmount,
                    AllAmount = fine.Amount + fine.PenaltyAmount
                });
            }));

            app.MapGet("/photos/{name}", (string name) =>
                store.Data.ParkFines.Any(o => o.Images.Contains(name)) ? Results.Bytes(BlankPng, "image/png") : Results.NotFound());

            app.MapGet("/default/GetPatrolPenaltiesByPersonalNumber", (string regId, string carStateNumber) => withCustomer(regId, c =>
                ok(store.PatrolFines(c, carStateNumber).Select(o => new
                {
                    o.ReceiptNumber,
                    Date = date(o.Date),
                    DateValue = o.Date,
                    Amount = o.Amount.ToString(),
                    o.Status,
                    o.IsVideo,
                    o.DaysLeft,
                    o.ViolationCode,
                    o.PaymentServiceCode,
                    o.ProviderName,
                    AmountValue = o.Amount,
                    PenaltyAmount = o.PenaltyAmount.ToString(),
                    AllAmount = o.Amount + o.PenaltyAmount
                }).ToList())));

            app.MapGet("/default/GetParkPermits", (string regId, string carStateNumber) => withCustomer(regId, c =>
            {
                var permit = store.Permit(carStateNumber);
                if (permit == null)
                    return ok(new object[0]);
                var due = DateTime.Today.AddDays(permit.DaysLeft);
                var activation = DateTime.Today.AddDays(-permit.ActivatedDaysAgo);
                return ok(new[]
                {
                    new
                    {
                        permit.Period,
                        ActivationDate = date(activation),
                        DueDate = date(due),
                        DueDateValue = due,
                        permit.GiftPermit,
                        permit.DaysLeft,
                        permit.Amount,
                        ActivationDateValue = activation,
                        permit.PaymentServiceCode,
                        permit.ProviderName
                    }
                });
            }));

            app.MapGet("/default/GetConfiguration", (string regId) => withCustomer(regId, c => ok(configuration: c.Configuration)));

            app.MapPost("/default/SetConfiguration", (ConfigurationRequest request) => withCustomer(request.RegId, c =>
            {
                c.Configuration = request.Configuration;
                return ok(true);
            }));

            app.MapGet("/Default/GetParkPermitDescriptions", (int city) =>
                Results.Json(ok(store.Data.PermitTypes.Where(o => o.City == city).Select(o => new { o.PaymentServiceCode, o.CarType, o.PeriodDescription, o.Price }).ToList())));

            app.MapPost("/default/CreateNewPaymentRequest", (HttpRequest http, PaymentRequest request) => withCustomer(request.RegId, c =>
            {
                if (request.Transactions == null || request.Transactions.Count == 0)
                    return refused(NoTransactions);
                var id = Guid.NewGuid().ToString("N");
                store.Payments[id] = request;
                return ok(redirectUrl: $"{baseUrl(http)}/pay/{id}");
            }));

            // A plain billing stand-in: shows what would be paid and marks nothing paid.
            app.MapGet("/pay/{id}", (string id) =>
            {
                if (!store.Payments.TryGetValue(id, out var payment))
                    return Results.NotFound();
                var rows = string.Concat(payment.Transactions.Select(o => $"<tr><td>{o.ServiceCode}</td><td>{o.AbonentCode}</td><td>{o.Amount}</td></tr>"));
                return Results.Content($"<html><head><meta charset=\"utf-8\" /></head><body><h2>გადახდა</h2><table>{rows}</table>" +
                    $"<p>ჯამი: {payment.Transactions.Sum(o => o.Amount)}</p><p>ეს გვერდი არაფერს იხდის.</p></body></html>", "text/html; charset=utf-8");
            });

            return app;
        }

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    }
}
