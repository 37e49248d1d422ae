// Runs the Firebase stand-in (see StandIn.cs) from the command line:
//   dotnet run --project stubs/FirebaseStandIn -- http://127.0.0.1:PORT
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: FirebaseStandIn http://127.0.0.1:PORT");
    return 2;
}

var app = await FirebaseStandIn.StandIn.StartAsync(args[0]);
Console.WriteLine($"Firebase stand-in listening on {string.Join(", ", app.Urls)}");
await app.WaitForShutdownAsync();
return 0;
