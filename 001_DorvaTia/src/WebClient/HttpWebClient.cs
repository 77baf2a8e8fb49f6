/*
 * Wraps one shared HttpClient to call a remote parking service: car lists, permits, parking and
 * patrol penalties, customer configuration, device registration and the creation of payment
 * requests. Most public methods follow the same path. They call checkNetAndThrowException, build a
 * URL from BaseUrl and the RegId kept in settings, then send a GET or POST. The JSON body is
 * deserialized into the private response<T> envelope, whose CheckForError turns a server-reported
 * failure into an exception before any payload is returned. Payment methods post an anonymous
 * object holding RegId and a list of TransactionInputModel, and return the RedirectUrl from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using DorvaTia.WebClient.DTO;
using DorvaTia.Extras;
using DorvaTia.Extras.Settings;
using Xamarin.Forms;
using DorvaTia.Extras.Model.Interfaces;
using Plugin.Connectivity;

namespace DorvaTia.WebClient
{
    public class HttpWebClient
    {
        /// <summary>
        /// One HttpClient is reused for every request made through the singleton; it is created
        /// only in the private constructor, so all calls share its 59-second timeout.
        /// </summary>
        HttpClient _client;

        /// <summary>
        /// Read once, when the class is first used; the environment variable, when set, replaces
        /// the fallback address for every request built below.
        /// </summary>
        static readonly string BaseUrl = Environment.GetEnvironmentVariable("DORVATIA_API_URL") ?? @"https://parking-api.example";

        /// <summary>
        /// Resource names that are appended as path segments; most sit under "/default", while
        /// CarsCoverDataResource is placed under "/CarInfo".
        /// </summary>
        const string Agreement = @"CustomerAggrement";
        const string CarsCoverDataResource = @"GetCarsCoverData_Ver2";
        const string CarPermits = @"GetParkPermits";
        const string ParkPenaltiesResource = @"GetParkPenalties";
        const string ParkPenaltyDetailResource = @"GetParkPenaltiy";
        const string PatrolPenaltyResource = @"GetPatrolPenaltiesByPersonalNumber";
        const string GetConfResource = @"GetConfiguration";
        const string NewRegistrationResource = @"GetNewRegistrationId";
        const string SetConfiguration = @"SetConfiguration";


        private static HttpWebClient _instance;
        /// <summary>
        /// Created lazily on first access and reused afterwards, so every caller shares the same
        /// client instance and its settings.
        /// </summary>
        public static HttpWebClient Instance
        {
            get
            {
                return _instance ?? (_instance = new HttpWebClient());
            }
        }

        /// <summary>
        /// Private so that instances can only come from Instance.
        /// </summary>
        private HttpWebClient()
        {
            _client = new HttpClient()
            {
                Timeout = TimeSpan.FromSeconds(59)
            };
        }

        /// <summary>
        /// Only builds the address of the agreement page from BaseUrl and Agreement; nothing is
        /// fetched here.
        /// </summary>
        public string CustAgreementUrl
        {
            get
            {
                return $"{BaseUrl}/default/{Agreement}";
            }
        }

        /// <summary>
        /// Never null: an unset or empty stored id becomes string.Empty, so URLs then carry an
        /// empty "regId=" value.
        /// </summary>
        public string RegId
        {
            get
            {
                var regId = Extras.Settings.InstanceHolder.RegId;

                if (!string.IsNullOrEmpty(regId))
                {
                    return regId;
                }

                return string.Empty;
            }
        }




        /// <summary>
        /// Sends the push token to the server and returns silently when no RegId is stored yet.
        /// Failures inside the inner try (the POST and reading its body) are swallowed, so callers
        /// such as AcceptAggrementAsync are not failed by a registration problem. Exceptions raised
        /// earlier, while reading the platform values, reach the outer catch and are rethrown.
        /// </summary>
        public async Task RegisterForNotificationAsync()
        {
            try
            {
                var deviceTypeString = Extras.Settings.InstanceHolder.PlatformSpecifics.DeviceTypeStringified;

                if (RegId.IsEmpty())
                    return;

                var appVersion = Extras.Settings.InstanceHolder.PlatformSpecifics.GetAppStoreVersion();

                var nativeRegId = Extras.Settings.InstanceHolder.PlatformSpecifics.NotificationsToken;

                try
                {
                    // On iOS every non-alphanumeric character is stripped from the token, e.g.
                    // "<ab12 cd34>" becomes "ab12cd34".
                    if (Device.RuntimePlatform == "iOS")
                    {
                        nativeRegId = System.Text.RegularExpressions.Regex.Replace(nativeRegId, "[^a-zA-Z0-9]", "");
                    }

                    // All values travel in the query string and the request has no body; the
                    // response text is read but not inspected.
                    var resp = await _client.PostAsync($"{BaseUrl}/RegisterDevice?nativeRegId={nativeRegId}&regId={RegId}&platform={deviceTypeString}&softVersion={appVersion}", null);

                    string responseString = await resp.Content.ReadAsStringAsync();
                }
                catch
                {
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Returns the server's car list from Result, which is null when the JSON has no Result.
        /// </summary>
        public async Task<List<CarDTO>> GetCarsCoverDataAsync()
        {
            // The catch blocks in this and the following methods rethrow the same exception
            // unchanged, so callers see the original exception and stack trace.
            try
            {
                checkNetAndThrowException();

                string response = await _client.GetStringAsync($"{BaseUrl}/CarInfo/{CarsCoverDataResource}?regId={RegId}");
                try
                {
                    // CheckForError runs before Result is read, so a server-reported failure
                    // becomes an exception rather than an empty result.
                    response<List<CarDTO>> deserializedResponse = JsonConvert.DeserializeObject<response<List<CarDTO>>>(response);

                    deserializedResponse.CheckForError();

                    return deserializedResponse.Result;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns the first permit or null. Unlike most methods here it does not call
        /// checkNetAndThrowException, so an offline device fails inside GetStringAsync rather than
        /// with NoInternetException.
        /// </summary>
        public async Task<ParkPermitDTO> GetParkPermitAsync(string carNumber)
        {
            try
            {
                // The car number is URL-encoded because it is free text that may contain spaces or
                // other characters that are not valid in a query.
                string response = await _client.GetStringAsync($"{BaseUrl}/default/{CarPermits}?regId={RegId}&carStateNumber={WebUtility.UrlEncode(carNumber)}");

                response<List<ParkPermitDTO>> deserializedResponse = JsonConvert.DeserializeObject<response<List<ParkPermitDTO>>>(response);
                deserializedResponse.CheckForError();

                // Example: a Result of [A, B] yields A, while an empty or missing Result yields
                // null.
                return (deserializedResponse != null) && (deserializedResponse.Result != null) && (deserializedResponse.Result.Count > 0)
                    ? deserializedResponse.Result.First()
                    : null;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Fetches the parking penalties for one car number, scoped to the current RegId.
        /// </summary>
        public async Task<List<ParkPenaltyDTO>> GetParkPenalties(string carNumber)
        {
            try
            {
                checkNetAndThrowException();
                try
                {
                    string resp = await _client.GetStringAsync($"{BaseUrl}/default/{ParkPenaltiesResource}?regId={RegId}&carStateNumber={WebUtility.UrlEncode(carNumber)}");

                    response<List<ParkPenaltyDTO>> deserializedResponse = JsonConvert.DeserializeObject<response<List<ParkPenaltyDTO>>>(resp);

                    deserializedResponse.CheckForError();

                    return deserializedResponse.Result;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }


        /// <summary>
        /// Optional arguments default to "" and are still sent as empty query values. The result
        /// comes from the HTTP status, not from the envelope's Success flag. A 200 reply with
        /// Success false but no ErrorCode therefore returns true, because ErrorCode stays -1 and
        /// CheckForError does not throw.
        /// </summary>
        public async Task<bool> AddNewCarAsync(string stateNumber, string techPassportNumber = "", string carModel = "")
        {
            try
            {
                checkNetAndThrowException();
                var url = $"{BaseUrl}//Car/Add_Ver2/?regId={RegId}&stateNumber={WebUtility.UrlEncode(stateNumber)}&techPassportNumber={WebUtility.UrlEncode(techPassportNumber)}&model={WebUtility.UrlEncode(carModel)}";
                // An empty StringContent is sent as the body; all data is in the query string.
                var responseMsg = await _client.PostAsync(url, new StringContent(""));

                string resp = await responseMsg.Content.ReadAsStringAsync();

                // The envelope is parsed only so CheckForError can raise server-reported errors;
                // its Result is not used.
                response<object> deserializedResponse = JsonConvert.DeserializeObject<response<object>>(resp);

                deserializedResponse.CheckForError();

                return responseMsg.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Posts the device token and checks the envelope, then runs RegisterForNotificationAsync
        /// before returning Result. That registration swallows its own HTTP failures, so it does
        /// not change the value returned here.
        /// </summary>
        public async Task<bool> AcceptAggrementAsync(string token)
        {
            try
            {
                checkNetAndThrowException();
                var resp = await _client.PostAsync($"{BaseUrl}//Default/AcceptCustomerAggrement?deviceToken={token}", new StringContent(""));

                var responseString = await resp.Content.ReadAsStringAsync();

                response<bool> notificationRegistrationResponse = JsonConvert.DeserializeObject<response<bool>>(responseString);
                notificationRegistrationResponse.CheckForError();

                await RegisterForNotificationAsync();

                return notificationRegistrationResponse.Result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches one penalty's details by its violation number for the current RegId.
        /// </summary>
        public async Task<ParkDetailDTO> GetParkPenaltyDetail(string violtionNumber)
        {
            try
            {
                checkNetAndThrowException();

                var url = $"{BaseUrl}/default/{ParkPenaltyDetailResource}?regId={RegId}&violtionNumber={violtionNumber}";
                var resp = await _client.GetStringAsync(url);

                response<ParkDetailDTO> deserializedResponse = JsonConvert.DeserializeObject<response<ParkDetailDTO>>(resp);

                deserializedResponse.CheckForError();

                return deserializedResponse.Result;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The request URL carries only RegId and the URL-encoded state number.
        /// </summary>
        public async Task<List<PatrolPenaltyDTO>> GetPatrolPenalties(string techPassportNumber, string carStateNumber)
        {
            try
            {
                checkNetAndThrowException();

                var url = $"{BaseUrl}/default/{PatrolPenaltyResource}?regId={RegId}&carStateNumber={WebUtility.UrlEncode(carStateNumber)}";
                try
                {
                    var resp = await _client.GetStringAsync(url);

                    response<List<PatrolPenaltyDTO>> deserializedResponse = JsonConvert.DeserializeObject<response<List<PatrolPenaltyDTO>>>(resp);

                    deserializedResponse.CheckForError();

                    return deserializedResponse.Result;
                }
                catch
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Parsed straight into Registration rather than the response&lt;T&gt; envelope, so no
        /// CheckForError is applied. The id is returned to the caller and is not stored here, so
        /// RegId stays unchanged until the caller saves it.
        /// </summary>
        public async Task<string> GetNewRegistrationIdAsync()
        {
            try
            {
                checkNetAndThrowException();

                var softVersion = Extras.Settings.InstanceHolder.PlatformSpecifics.GetAppStoreVersion();

                var newRegResponseString = await _client.GetStringAsync($"{BaseUrl}/{NewRegistrationResource}?softVersion={softVersion}");

                string regId = JsonConvert.DeserializeObject<Registration>(newRegResponseString).RegistrationId;

                return regId;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Serializes any object, indented, into a UTF-8 "application/json" body; the configuration
        /// and payment posts use it.
        /// </summary>
        private HttpContent getJsonHttpConent(object jObject)
        {
            var objString = JsonConvert.SerializeObject(jObject, Formatting.Indented);
            return new StringContent(objString, Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Reads the envelope's Configuration property rather than Result, so the generic type
        /// argument is only object.
        /// </summary>
        public async Task<CustomerConfiguration> GetCustomerConfiguration()
        {
            try
            {
                checkNetAndThrowException();

                var respString = await _client.GetStringAsync($"{BaseUrl}/default/{GetConfResource}?regId={RegId}");

                response<object> deserializedResponse = JsonConvert.DeserializeObject<response<object>>(respString);

                deserializedResponse.CheckForError();

                return deserializedResponse.Configuration;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Posts a JSON body whose keys come from the anonymous type's property names, RegId and
        /// Configuration. The outcome is the envelope's Success flag, which can be false without an
        /// exception when ErrorCode is absent.
        /// </summary>
        public async Task<bool> SetCustomerConfiguration(CustomerConfiguration configuration)
        {
            try
            {
                checkNetAndThrowException();

                var configurationModel = new
                {
                    RegId = this.RegId,
                    Configuration = configuration
                };

                var resp = await _client.PostAsync($"{BaseUrl}/default/{SetConfiguration}", getJsonHttpConent(configurationModel));

                var respString = await resp.Content.ReadAsStringAsync();
                var configurationResponse = JsonConvert.DeserializeObject<response<object>>(respString);
                configurationResponse.CheckForError();

                return configurationResponse.Success;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Only car.Id is sent, with RegId, as query values; the result is the envelope's Success
        /// flag.
        /// </summary>
        public async Task<bool> DeleteCustomerCar(IMyCar car)
        {
            try
            {
                checkNetAndThrowException();

                var resp = await _client.PostAsync($"{BaseUrl}/default/DeleteCustomerCar?regId={RegId}&carId={car.Id}", null);
                var respString = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(respString);

                deserializedResponse.CheckForError();

                return deserializedResponse.Success;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the full set of car fields together with carId; the three text values are
        /// URL-encoded and the id is sent as a plain number.
        /// </summary>
        public async Task<bool> UpdateCustomerCar(int carId, string stateNum, string techNum, string carModel)
        {
            try
            {
                checkNetAndThrowException();

                var resp = await _client.PostAsync($"{BaseUrl}/default/UpdateCustomerCar?regId={RegId}&carId={carId}&stateNumber={WebUtility.UrlEncode(stateNum)}&techPassportNumber={WebUtility.UrlEncode(techNum)}&model={WebUtility.UrlEncode(carModel)}", null);
                var respString = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(respString);

                deserializedResponse.CheckForError();

                return deserializedResponse.Success;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Envelope shared by every JSON reply. Fields a given endpoint does not send keep their
        /// defaults, e.g. CarList and RedirectUrl stay null.
        /// </summary>
        private class response<T>
        {
            /// <summary>
            /// Json.NET calls this constructor and then sets only the properties present in the
            /// JSON, so a reply without ErrorCode keeps -1.
            /// </summary>
            public response()
            {
                this.ErrorCode = -1;
            }
            public bool Success { get; set; }
            public List<CarDTO> CarList { get; set; }
            public string UserMessage { get; set; }
            public string ErrorMessage { get; set; }
            public int ErrorCode { get; set; }
            public T Result { get; set; }
            public CustomerConfiguration Configuration { get; set; }
            public string RedirectUrl { get; set; }

            /// <summary>
            /// Throws only when Success is false and ErrorCode is zero or more. Example:
            /// {Success:false, ErrorCode:3, UserMessage:"x"} throws LanroZoException("x"), and with
            /// an empty UserMessage it throws DriverDefaultException. {Success:false} without an
            /// ErrorCode keeps -1, so nothing is thrown and the caller gets the default payload.
            /// </summary>
            public void CheckForError()
            {
                if (!this.Success && this.ErrorCode >= 0)
                {
                    if (this.UserMessage.IsNotEmpty())
                    {
                        throw new LanroZoException(this.UserMessage);
                    }
                    else
                    {
                        throw new DriverDefaultException();
                    }
                }
            }
        }


        /// <summary>
        /// Lists permit descriptions for a city; the request carries only the city id and no RegId.
        /// </summary>
        public async Task<List<PermitDescInfo>> GetParkingPermitTypes(int cityId)
        {
            try
            {
                checkNetAndThrowException();

                var resp = await _client.GetStringAsync($"{BaseUrl}/Default/GetParkPermitDescriptions?city={cityId}");

                var deserializedResponse = JsonConvert.DeserializeObject<response<List<PermitDescInfo>>>(resp);
                deserializedResponse.CheckForError();

                return deserializedResponse.Result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a single transaction from the permit's price and payment service code, using the
        /// car number as AbonentCode. It has no try block, so exceptions reach the caller directly,
        /// just as the rethrowing methods' do.
        /// </summary>
        public async Task<string> GenerateSashviPayment(PermitDescInfo info, IMyCar car)
        {
            checkNetAndThrowException();

            var transactionInputModel = new
            {
                RegId = this.RegId,
                Transactions = new List<TransactionInputModel> { new TransactionInputModel {
                    AbonentCode = car.ICarNumber,
                    Amount = info.Price,
                    ServiceCode = info.PaymentServiceCode
                    } }
            };

            var resp = await _client.PostAsync($"{BaseUrl}/default/CreateNewPaymentRequest", this.getJsonHttpConent(transactionInputModel));
            var response = await resp.Content.ReadAsStringAsync();
            var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(response);
            deserializedResponse.CheckForError();

            // The redirect address from the envelope is what the caller opens to complete payment;
            // it is null when the server sends none.
            return deserializedResponse.RedirectUrl;
        }

        /// <summary>
        /// Same request shape as GenerateSashviPayment, but the fee supplies the number, price and
        /// service code.
        /// </summary>
        public async Task<string> GenerateParkingFeePayment(ICTParkFee fee)
        {
            try
            {
                checkNetAndThrowException();

                var transactionInputModel = new
                {
                    RegId = this.RegId,
                    Transactions = new List<TransactionInputModel>
                {
                    new TransactionInputModel
                    {
                        AbonentCode = fee.IFeeNumber,
                        Amount = fee.IPrice,
                        ServiceCode = fee.IPaymentServiceCode
                    }
                }
                };

                var resp = await _client.PostAsync($"{BaseUrl}/default/CreateNewPaymentRequest", this.getJsonHttpConent(transactionInputModel));
                var response = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(response);
                deserializedResponse.CheckForError();

                return deserializedResponse.RedirectUrl;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// One transaction is created per fee, in list order, and all go in a single payment
        /// request. An empty list sends an empty Transactions array.
        /// </summary>
        public async Task<string> GenerateParkingFeePaymentForAll(List<ICTParkFee> fees)
        {
            try
            {
                checkNetAndThrowException();

                var trList = fees.Select(o => new TransactionInputModel()
                {
                    AbonentCode = o.IFeeNumber,
                    Amount = o.IPrice,
                    ServiceCode = o.IPaymentServiceCode
                }).ToList();

                var transactionInputModel = new
                {
                    RegId = this.RegId,
                    Transactions = trList
                };

                var resp = await _client.PostAsync($"{BaseUrl}/default/CreateNewPaymentRequest", this.getJsonHttpConent(transactionInputModel));
                var response = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(response);
                deserializedResponse.CheckForError();

                return deserializedResponse.RedirectUrl;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Single police fee payment; it differs from the parking fee path only in which fee
        /// members fill the transaction.
        /// </summary>
        public async Task<string> GeneratePoliceFeePayment(IPoliceFee fee)
        {
            try
            {
                checkNetAndThrowException();

                var transactionInputModel = new
                {
                    RegId = this.RegId,
                    Transactions = new List<TransactionInputModel>
                {
                    new TransactionInputModel
                    {
                        // The fee amount is cast to decimal to fill Amount.
                        AbonentCode = fee.IFeeNumber,
                        Amount = (decimal)fee.IFeeAmount,
                        ServiceCode = fee.IServiceCode
                    }
                }
                };

                var resp = await _client.PostAsync($"{BaseUrl}/default/CreateNewPaymentRequest", this.getJsonHttpConent(transactionInputModel));
                var response = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(response);
                deserializedResponse.CheckForError();

                return deserializedResponse.RedirectUrl;
            }
            catch (Exception ex)
            {

                throw;
            }
        }


        /// <summary>
        /// Batch form of GeneratePoliceFeePayment: every fee becomes one transaction with the same
        /// decimal cast, all sent in one request.
        /// </summary>
        public async Task<string> GeneratePoliceFeePaymentForAll(List<IPoliceFee> fees)
        {
            try
            {
                checkNetAndThrowException();

                var trList = fees.Select(o => new TransactionInputModel()
                {
                    AbonentCode = o.IFeeNumber,
                    Amount = (decimal)o.IFeeAmount,
                    ServiceCode = o.IServiceCode
                }).ToList();

                var transactionInputModel = new
                {
                    RegId = this.RegId,
                    Transactions = trList
                };

                var resp = await _client.PostAsync($"{BaseUrl}/default/CreateNewPaymentRequest", this.getJsonHttpConent(transactionInputModel));
                var response = await resp.Content.ReadAsStringAsync();
                var deserializedResponse = JsonConvert.DeserializeObject<response<object>>(response);
                deserializedResponse.CheckForError();

                return deserializedResponse.RedirectUrl;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Checked before a request is built, so an offline device gets NoInternetException instead
        /// of an HTTP failure, letting callers tell the two apart.
        /// </summary>
        private void checkNetAndThrowException()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new NoInternetException();
            }
        }
    }
}
