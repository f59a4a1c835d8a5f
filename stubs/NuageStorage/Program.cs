// Stand-in for the account's Nuage (WebDAV) storage that the Nextcloud gateway relays to: starts
// NuageStorageServer on loopback and serves a folder until stopped.
// Usage: dotnet run --project stubs/NuageStorage -- <folder> <port> <login> <password>
using NuageStorage;

string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "NuageStorage");
int port = args.Length > 1 ? int.Parse(args[1]) : 27381;
string login = args.Length > 2 ? args[2] : "nuage";
string password = args.Length > 3 ? args[3] : "nuage";

await using var server = new NuageStorageServer(folder, login, password);
await server.StartAsync(port);
Console.WriteLine($"Nuage storage stand-in at {server.Address} serving {Path.GetFullPath(folder)}");
// Ctrl+C or SIGTERM stops the host, which ends the wait.
await server.WaitForShutdownAsync();
