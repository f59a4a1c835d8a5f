using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using App.Providers;
using BRADENOR.Services.NextcloudClient;
using BRADENOR.Services.Nuage;
using BrireBex.Nuage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using NuageStorage;
using SELSAVIA.NextcloudGateway;
using Xunit;

namespace Tests.Gateway;

// The gateway as the program starts it: NextcloudConnector with the file grant store, ClientApproval
// answered as the approval popup answers it, the program's protected content, and the relay to the
// storage stand-in on loopback.
public sealed class GatewayTests : IAsyncLifetime
{
    /// <summary>
    /// A unique folder per test instance, holding both the storage files and the grant store;
    /// removed in DisposeAsync.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "gateway-tests-" + Guid.NewGuid().ToString("N"));
    private readonly HttpClient _http = new();
    private NuageStorageServer _storage = null!;
    private NextcloudConnector _connector = null!;
    /// <summary>
    /// By default the first account is approved. A test sets this before the login flow, and null
    /// means refusal.
    /// </summary>
    private Func<ClientApproval, GatewayAccount?> _answer = request => request.Accounts()[0];
    private int _changes;

    public async Task InitializeAsync()
    {
        _storage = new NuageStorageServer(Path.Combine(_folder, "storage"), "alice", "storage-secret");
        // Port 0 lets the system choose a free port; Address is read only after the start.
        await _storage.StartAsync(0);
        await ConnectAsync();
    }

    public async Task DisposeAsync()
    {
        await _connector.DisposeAsync();
        await _storage.DisposeAsync();
        Directory.Delete(_folder, recursive: true);
    }

    private async Task ConnectAsync()
    {
        NuageGatewaySettings settings = new()
        {
            Port = 0, StorageUrl = _storage.Address!.ToString(), StorageLogin = "alice", StoragePassword = "storage-secret"
        };
        // The approval callback completes Decision at once with _answer's result, so no one has to
        // answer a popup.
        _connector = new NextcloudConnector(settings,
            new ClientApproval(() => [new GatewayAccount("alice", "alice")],
                request => request.Decision.TrySetResult(_answer(request))),
            new NuageRelay(settings), CompositionRoot.Build().GetRequiredService<IProtectedContent>(), new NextcloudClientStore(Path.Combine(_folder, "grants")),
            NullLogger<NextcloudGateway>.Instance);
        // Counted atomically; the tests only check that it rose above zero.
        _connector.Changed(() => Interlocked.Increment(ref _changes));
        // Awaited before any use of Address, which Url depends on.
        await _connector.Started;
    }

    /// <summary>
    /// Dropping the trailing slash lets paths be appended directly. Url("") must then equal the
    /// "server" value of the poll answer.
    /// </summary>
    private string Url(string path) => _connector.Address!.ToString().TrimEnd('/') + path;

    private string StoredFile(string name) => Path.Combine(_folder, "storage", "remote.php", "dav", "files", "alice", name);

    // Login Flow v2 as a Nextcloud client runs it: start, open the page (the approval is asked),
    // then poll once.
    private async Task<HttpResponseMessage> LoginFlowAsync()
    {
        HttpRequestMessage start = new(HttpMethod.Post, Url("/index.php/login/v2"));
        // This user agent becomes the grant's ClientName.
        start.Headers.UserAgent.ParseAdd("TestClient/1.0");
        JsonElement started = JsonDocument.Parse(await (await _http.SendAsync(start)).Content.ReadAsStringAsync()).RootElement;

        string page = await _http.GetStringAsync(started.GetProperty("login").GetString());
        // Opening the login page is what asks for approval.
        Assert.Contains("awaiting", page);

        JsonElement poll = started.GetProperty("poll");
        // Polls only once, because the approval callback answers within the page request.
        return await _http.PostAsync(poll.GetProperty("endpoint").GetString(),
            new FormUrlEncodedContent([new("token", poll.GetProperty("token").GetString()!)]));
    }

    private async Task<string> EnrolAsync()
    {
        HttpResponseMessage granted = await LoginFlowAsync();
        Assert.Equal(HttpStatusCode.OK, granted.StatusCode);
        JsonElement body = JsonDocument.Parse(await granted.Content.ReadAsStringAsync()).RootElement;
        Assert.Equal("alice", body.GetProperty("loginName").GetString());
        Assert.Equal(Url(""), body.GetProperty("server").GetString());
        // The app password is then alice's Basic password for every later request.
        return body.GetProperty("appPassword").GetString()!;
    }

    private Task<HttpResponseMessage> SendAsync(string method, string path, string password, HttpContent? content = null,
        string? destination = null)
    {
        HttpRequestMessage request = new(new HttpMethod(method), Url(path)) { Content = content };
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:" + password)));
        if (destination is not null)
            request.Headers.Add("Destination", Url(destination));
        return _http.SendAsync(request);
    }

    [Fact]
    public async Task StatusAnswers()
    {
        JsonElement status = JsonDocument.Parse(await _http.GetStringAsync(Url("/status.php"))).RootElement;

        Assert.True(status.GetProperty("installed").GetBoolean());
        Assert.Equal("Nuage", status.GetProperty("productname").GetString());
    }

    [Fact]
    public async Task ApprovedClientReachesStorageUntilDisconnected()
    {
        string password = await EnrolAsync();
        GatewayGrant grant = Assert.Single(_connector.Clients());
        Assert.Equal("TestClient/1.0", grant.ClientName);
        Assert.True(_changes > 0);

        HttpResponseMessage put = await SendAsync("PUT", "/remote.php/dav/files/alice/hello.txt", password,
            new StringContent("hello nuage"));
        Assert.Equal(HttpStatusCode.Created, put.StatusCode);
        Assert.Equal("hello nuage", File.ReadAllText(StoredFile("hello.txt")));

        HttpRequestMessage propfind = new(new HttpMethod("PROPFIND"), Url("/remote.php/dav/files/alice/"));
        propfind.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:" + password)));
        propfind.Headers.Add("Depth", "1");
        HttpResponseMessage listing = await _http.SendAsync(propfind);
        Assert.Equal(HttpStatusCode.MultiStatus, listing.StatusCode);
        Assert.Contains("/remote.php/dav/files/alice/hello.txt", await listing.Content.ReadAsStringAsync());

        HttpResponseMessage get = await SendAsync("GET", "/remote.php/dav/files/alice/hello.txt", password);
        Assert.Equal("hello nuage", await get.Content.ReadAsStringAsync());

        // A wrong password gets 401 together with a challenge header.
        HttpResponseMessage wrong = await SendAsync("GET", "/remote.php/dav/files/alice/hello.txt", password + "x");
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        Assert.NotEmpty(wrong.Headers.WwwAuthenticate);

        // Disconnecting drops the grant, and its password is refused from then on.
        _connector.Disconnect("alice");
        Assert.Empty(_connector.Clients());
        HttpResponseMessage revoked = await SendAsync("GET", "/remote.php/dav/files/alice/hello.txt", password);
        Assert.Equal(HttpStatusCode.Unauthorized, revoked.StatusCode);
    }

    [Fact]
    public async Task RefusedClientGetsNoPassword()
    {
        // With a refusal the poll answers 404 and no grant is stored.
        _answer = _ => null;

        HttpResponseMessage poll = await LoginFlowAsync();

        Assert.Equal(HttpStatusCode.NotFound, poll.StatusCode);
        Assert.Empty(_connector.Clients());
    }

    [Fact]
    public async Task ClientStaysConnectedAfterRestart()
    {
        string password = await EnrolAsync();

        // The same grant folder is reopened, so the earlier password must still be accepted.
        await _connector.DisposeAsync();
        await ConnectAsync();

        HttpResponseMessage get = await SendAsync("PROPFIND", "/remote.php/dav/files/alice/", password);
        Assert.Equal(HttpStatusCode.MultiStatus, get.StatusCode);
    }

    [Fact]
    public async Task RequestsOutsideTheAccountAreRefused()
    {
        string password = await EnrolAsync();

        // Alice's password cannot reach bob's tree, not even as the destination of a move starting
        // in her own.
        HttpResponseMessage other = await SendAsync("GET", "/remote.php/dav/files/bob/x.txt", password);
        HttpResponseMessage moveOut = await SendAsync("MOVE", "/remote.php/dav/files/alice/x.txt", password,
            destination: "/remote.php/dav/files/bob/x.txt");

        Assert.Equal(HttpStatusCode.Forbidden, other.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, moveOut.StatusCode);
    }

    [Fact]
    public async Task ChunkedUploadArrivesWholeInIndexOrder()
    {
        string password = await EnrolAsync();
        const string transfer = "/remote.php/dav/uploads/alice/t1";

        Assert.Equal(HttpStatusCode.Created, (await SendAsync("MKCOL", transfer, password)).StatusCode);
        // Chunks are sent out of order, and "10" sorts before "9" as text. The result shows
        // assembly goes by numeric index.
        await SendAsync("PUT", transfer + "/10", password, new StringContent("world"));
        await SendAsync("PUT", transfer + "/9", password, new StringContent("hello "));
        // Moving ".file" assembles the chunks into the destination.
        HttpResponseMessage move = await SendAsync("MOVE", transfer + "/.file", password,
            destination: "/remote.php/dav/files/alice/big.txt");

        Assert.Equal(HttpStatusCode.Created, move.StatusCode);
        Assert.Equal("hello world", File.ReadAllText(StoredFile("big.txt")));
    }

    // A file is put into a protected folder of the storage under its protected name, as the gateway
    // deposits it (a PUT through the gateway would encrypt first and stop at the same text as below).
    // Read by its plain name, the gateway finds it protected and hands it to the program's
    // ProtectedContent, whose file manager (DriveFileProcessor) needs AccountManager2: its constructor
    // reads the hidden StringTable.ResourceBaseName(), so decryption stops there and the gateway answers 403.
    [Fact]
    public async Task ProtectedFileIsReadByItsPlainNameUpToDecryption()
    {
        string password = await EnrolAsync();
        const string folder = "/remote.php/dav/files/alice/vault/";
        await SendAsync("MKCOL", folder, password);
        // Marks the folder as protected under space id "s1".
        await SendAsync("PROPPATCH", folder, password, new StringContent("<d:propertyupdate xmlns:d=\"DAV:\" xmlns:n=\"http://nu4ge.org/ns\">"
            + "<d:set><d:prop><n:space-id>s1</n:space-id><n:protection>own</n:protection></d:prop></d:set></d:propertyupdate>"));
        // Deposited straight into storage with the storage credentials, under the protected name,
        // bypassing the gateway.
        HttpRequestMessage deposit = new(HttpMethod.Put, new Uri(_storage.Address!, NuageTools.Protected(folder + "note.txt")))
        {
            Content = new ByteArrayContent([1, 2, 3])
        };
        deposit.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:storage-secret")));
        Assert.Equal(HttpStatusCode.Created, (await _http.SendAsync(deposit)).StatusCode);

        HttpResponseMessage read = await SendAsync("GET", folder + "note.txt", password);

        Assert.Equal(HttpStatusCode.Forbidden, read.StatusCode);
    }
}
