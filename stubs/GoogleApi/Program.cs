// Start of the Google API stand-in: listens on 127.0.0.1:$GOOGLE_STUB_PORT (default 5081).
// Point the program at it with GOOGLE_API_BASE=http://127.0.0.1:<port>.
namespace GoogleApi;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = Environment.GetEnvironmentVariable("GOOGLE_STUB_PORT") ?? "5081";
        GoogleApiStub.Create("http://127.0.0.1:" + port).Run();
    }
}
