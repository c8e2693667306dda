// Starts the stand-in for the Universal Communicator gateway (see UniversalCommunicatorServer.cs):
// dotnet run --project stubs/UniversalCommunicatorServer -- http://127.0.0.1:8347/uzpos/ demo-token
using var server = new Stubs.UniversalCommunicatorServer(args[0], args[1]);
server.Start();
Console.WriteLine($"Universal Communicator stand-in listening on {args[0]}; Ctrl+C stops it.");
await Task.Delay(Timeout.Infinite);
