using App.Drives;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Storage;
using BrireBex.Core.TokenManager;
using GoogleDrive;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests.Google;

/// <summary>
/// Starts the Google API stand-in (stubs/GoogleApi) on a loopback port, points the browser launcher at
/// stubs/GoogleApi/browser.sh and signs one client in for the tests of the class.
/// </summary>
public sealed class GoogleStandIn : IAsyncLifetime
{
    public WebApplication Server = null!;
    public string BaseAddress = null!;
    public GoogleDriveClient Client = null!;
    public TokenStorage Storage = null!;

    public async Task InitializeAsync()
    {
        Server = GoogleApi.GoogleApiStub.Create("http://127.0.0.1:0");
        await Server.StartAsync();
        BaseAddress = Server.Urls.First();
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "SELSAVIA.slnx"))) root = Path.GetDirectoryName(root)!;
        Environment.SetEnvironmentVariable("BROWSER", Path.Combine(root, "stubs", "GoogleApi", "browser.sh"));
        Environment.SetEnvironmentVariable(GoogleApiBaseHandler.SettingName, BaseAddress);
        (Client, Storage) = NewClient();
        await Client.GetDriveDatasAsync();
    }

    /// <summary>The client as the composition root builds it, with the program's token storage in a folder of its own.</summary>
    public (GoogleDriveClient, TokenStorage) NewClient()
    {
        var storage = new TokenStorage(new Tests.App.TempProfileFolder());
        var http = new HttpClient(new GoogleApiBaseHandler(BaseAddress));
        var provider = new GoogleAccessTokenManagerProvider(http, "stand-in-client", "stand-in-secret", storage);
        var requestor = new GoogleDriveRequestor(
            new GoogleDriveFileMapper(NullLogger<GoogleDriveFileMapper>.Instance),
            new GoogleFilePermissionMapper(NullLogger<GoogleFilePermissionMapper>.Instance),
            new DriveFileEntityChildrensMapper(),
            new GoogleConnectionMapper(),
            http);
        return (new GoogleDriveClient(new AccessTokenManager<IGoogleDrive>(provider), requestor), storage);
    }

    public async Task DisposeAsync() => await Server.DisposeAsync();
}
