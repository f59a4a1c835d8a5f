// Start of the licence server stand-in: listens on 127.0.0.1:$LICENSE_STUB_PORT (default 5091).
// The program reads the licence server's address from its configuration (environment
// SELSAVIA_<key>) under a key that is a hidden text, so a run here cannot yet point it here.
namespace LicenseServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = Environment.GetEnvironmentVariable("LICENSE_STUB_PORT") ?? "5091";
        LicenseServerStub.Create("http://127.0.0.1:" + port).Run();
    }
}
