using System.Net;
using System.Text;
using App.Caching;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using BrireBex.Core.Mapper;
using BrireBex.Core.Provider;
using BrireBex.Core.Storage;
using BrireBex.Core.TokenManager;
using Microsoft.Extensions.Logging.Abstractions;
using WebDAVClient;
using Xunit;

namespace Tests.Nextcloud;

/// <summary>
/// The Nextcloud drive as the program joins it (DriveDefinition over AccessTokenManager, DriveTokenManagerProvider,
/// TenantUrlProvider and PageCacheProvider) against a loopback WebDAV folder. Only CreateClient is replaced: the
/// program reads server, login and base path out of the token through the hidden string table, which stays empty.
/// </summary>
public sealed class NextcloudDriveTests : IDisposable
{
    /// <summary>
    /// LocalPath strips this prefix from every request path, so it must match the BasePath the
    /// client is given in CreateClient.
    /// </summary>
    private const string BasePath = "/remote.php/dav/files/alice/";
    private readonly string _root = Directory.CreateTempSubdirectory("nc-dav").FullName;
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _server;
    private readonly DriveDefinition _drive;

    public NextcloudDriveTests()
    {
        int port = 0;
        // HttpListener cannot bind port 0, so random ports are tried up to 20 times. A start that
        // fails on a taken port is swallowed and the next port is tried.
        for (int attempt = 0; attempt < 20 && !_listener.IsListening; attempt++)
        {
            port = Random.Shared.Next(20000, 60000);
            // Clears the previous failed prefix, so only the port being tried is registered.
            _listener.Prefixes.Clear();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            try { _listener.Start(); } catch (HttpListenerException) { }
        }
        _server = $"http://127.0.0.1:{port}";
        // The serving loop runs in the background for the life of the instance and ends once
        // Dispose closes the listener.
        _ = Task.Run(ServeAsync);

        var http = new HttpClient();
        var tenant = new TenantUrlProvider();
        var tokens = new AccessTokenManager<INextcloudDrive>(new DriveTokenManagerProvider(http, new MemoryTokenStorage(), tenant));
        var requestor = new LoopbackPageCacheProvider(_server, http, _root);
        _drive = new DriveDefinition(tokens, requestor, tenant);
        // A constructor cannot await, so it blocks here. This sets the token before any test runs.
        _drive.SetAccessToken(new AccessTokenEntity { AccessToken = "token", AccountId = "alice" }).Wait();
    }

    [Fact]
    public async Task RenameDownloadAndDeleteAFile()
    {
        Directory.CreateDirectory(Path.Combine(_root, "docs"));
        File.WriteAllText(Path.Combine(_root, "docs", "a.txt"), "hello");

        // The new name comes first, then the full path of the file being renamed.
        Assert.Equal(FileRenameStatus.Ok, await _drive.RenameFileAsync("b.txt", BasePath + "docs/a.txt"));
        using (var reader = new StreamReader(await _drive.GetFileContentAsync(BasePath + "docs/b.txt")))
            Assert.Equal("hello", await reader.ReadToEndAsync());

        Assert.Equal(FileDeletionStatus.Ok, await _drive.DeleteFileAsync(BasePath + "docs/b.txt"));
        Assert.Empty(Directory.GetFiles(Path.Combine(_root, "docs")));
    }

    [Fact]
    public async Task MissingFilesAreNotReportedAsDone()
    {
        // A 404 is reported as Error by rename, while delete and download throw instead.
        Assert.Equal(FileRenameStatus.Error, await _drive.RenameFileAsync("b.txt", BasePath + "gone.txt"));
        await Assert.ThrowsAsync<HttpRequestException>(() => _drive.DeleteFileAsync(BasePath + "gone.txt"));
        await Assert.ThrowsAsync<HttpRequestException>(() => _drive.GetFileContentAsync(BasePath + "gone.txt"));
    }

    [Fact]
    public async Task SharesFromAListingAreReturnedWithoutAServerCall()
    {
        var share = new FilePermissionDetails { Id = "7", Roles = FilePermissionEntity.ACCESS_READ };
        var file = new DriveFileWithPermissions { Id = BasePath + "a.txt", IsShared = true, Permissions = new[] { share } };

        // Assert.Same shows the share object from the listing is returned as it is. A permissions
        // request to the listener would have got a 404.
        Assert.Same(share, Assert.Single(await _drive.GetPermissionsAsync(file)));
    }

    public void Dispose()
    {
        // Closing the listener makes the pending GetContextAsync throw, so ServeAsync returns.
        _listener.Close();
        Directory.Delete(_root, true);
    }

    /// <summary>GET, MOVE and DELETE on files under BasePath, kept in the temporary folder.</summary>
    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); } catch (Exception) { return; }
            string file = LocalPath(context.Request.Url!.AbsolutePath);
            HttpListenerResponse response = context.Response;
            // A missing file gets 404, and then no branch below runs, so MOVE and DELETE on it
            // change nothing.
            response.StatusCode = File.Exists(file) ? 204 : 404;
            if (response.StatusCode == 204 && context.Request.HttpMethod == "GET")
            {
                response.StatusCode = 200;
                await response.OutputStream.WriteAsync(File.ReadAllBytes(file));
            }
            else if (response.StatusCode == 204 && context.Request.HttpMethod == "MOVE")
                File.Move(file, LocalPath(new Uri(context.Request.Headers["Destination"]!).AbsolutePath));
            else if (response.StatusCode == 204 && context.Request.HttpMethod == "DELETE")
                File.Delete(file);
            response.Close();
        }
    }

    private string LocalPath(string urlPath)
    {
        // Every request path must begin with BasePath. For example,
        // "/remote.php/dav/files/alice/docs/a%20b.txt" becomes "docs/a b.txt" under _root.
        return Path.Combine(_root, Uri.UnescapeDataString(urlPath).Substring(BasePath.Length));
    }

    private sealed class LoopbackPageCacheProvider(string server, HttpClient http, string workingFolder)
        : PageCacheProvider(new DriveFileMapper(NullLogger<DriveFileMapper>.Instance), new DriveFileEntityChildrensMapper(), http, new WorkingPath(workingFolder))
    {
        /// <summary>
        /// The path argument is ignored. Every call gets the same server, login and base path.
        /// </summary>
        protected override IClient CreateClient(string path)
        {
            return new Client(new NetworkCredential("alice", "app-password")) { Server = server, BasePath = BasePath };
        }
    }

    private sealed class WorkingPath(string folder) : IWorkingPathProvider
    {
        public string GetTemporaryFolderPath() => folder;
    }

    private sealed class MemoryTokenStorage : IAccessTokenStorage
    {
        private readonly Dictionary<string, AccessTokenEntity> _tokens = new();
        public Task StoreAccessToken(AccessTokenEntity accessToken) { _tokens[accessToken.AccountId] = accessToken; return Task.CompletedTask; }
        public Task<AccessTokenEntity?> FetchAccessToken(string accountId) => Task.FromResult(_tokens.GetValueOrDefault(accountId));
        public Task<AccessTokenEntity?> FetchAccessTokenByProvider(string provider) => Task.FromResult(_tokens.Values.FirstOrDefault(x => x.Provider == provider));
        public Task<bool> DeleteAccessToken(AccessTokenEntity token) => Task.FromResult(_tokens.Remove(token.AccountId));
        public Task<List<AccessTokenEntity?>> FetchAllAccessTokens() => Task.FromResult(_tokens.Values.ToList<AccessTokenEntity?>());
    }
}
