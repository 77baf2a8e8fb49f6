// Stand-in for the app's parking and fines server: the endpoints HttpWebClient calls, answered
// from data.json (fines, photos, permits, permit types) and the customers kept in memory.
ParkingApi.ParkingServer.Build(args).Run();
