/*
 * Tests drive a local-folder drive client taken from the composition root, a storage guard on file
 * names, and browser sign-in through the loopback callback listener. Browser tests point the
 * BROWSER variable at a stub script, and a login subclass sends that browser straight to the
 * callback URI with a code and state.
 */
using App.Providers;
using AuthCallback;
using BrireBex.Core.Auth;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using BrireBex.Core.Storage;
using BrireBex.Core.Utils;
using Drive;
using GoogleDrive;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.DriveCore;

public class LocalDriveTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own temporary folder, which
    /// Dispose deletes recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("local-drive-").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task LocalFolderDrive_ListsUploadsRenamesDownloadsAndDeletes_ThroughTheProvider()
    {
        var provider = CompositionRoot.Build().GetRequiredService<IDriveClientProvider>();
        var client = provider.Provide(ILocalDriveType.DesktopName);
        // For the local drive the token's value is the folder path, and the returned account id is
        // expected to be that same path.
        var token = await client.SetAccessToken(new AccessTokenEntity { AccessToken = _folder });
        Assert.Equal(_folder, token.AccountId);

        var created = await client.CreateFileAsync(new MemoryStream("content"u8.ToArray()), "a.txt", null);
        Assert.Contains(await client.GetDriveDatasAsync(), f => f.Id == created.Id);

        // After the rename the file is addressed by its full path under the folder, which the
        // download and delete calls use.
        Assert.Equal(FileRenameStatus.Ok, await client.RenameFileAsync("b.txt", created.Id!));
        var renamed = Path.Combine(_folder, "b.txt");
        using (var reader = new StreamReader(await client.GetFileContentAsync(renamed)))
            Assert.Equal("content", await reader.ReadToEndAsync());

        Assert.Equal(FileDeletionStatus.Ok, await client.DeleteFileAsync(renamed));
        Assert.False(File.Exists(renamed));
    }

    [Fact]
    public async Task DriveFileStorage_RejectsANameThatLeavesTheFolder_BeforeAnyDownload()
    {
        // A null dependency is enough here because the "../" name must be refused before any
        // download is attempted.
        var storage = new DriveFileStorage<IGoogleDrive>(null!);
        var error = await Assert.ThrowsAsync<Exception>(() => storage.SaveFile("id", _folder, "../escape.txt", "token"));
        Assert.Contains("escape.txt", error.Message);
    }
}

public class BrowserSignInTests
{
    /// <summary>Sends the browser to the callback itself, as a provider's login page would.</summary>
    private sealed class LoopbackLogin(ICallbackManager callbacks, string? stateOverride) : UserAuth(callbacks)
    {
        /// <summary>
        /// The state defaults to the one the flow created; an override such as "-1" makes the
        /// callback state mismatch.
        /// </summary>
        public override void OpenBrowserOnLoginPage(int state, string callbackUri) =>
            new BrowserLauncher().OpenBrowserOnUrl(callbackUri, new Dictionary<string, string>
            {
                ["code"] = "the-code",
                ["state"] = stateOverride ?? state.ToString()
            });
    }

    /// <summary>
    /// Walks up parent directories from the build output until one contains "stubs", then uses that
    /// directory's browser stub script.
    /// </summary>
    static BrowserSignInTests()
    {
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs")))
            root = Path.GetDirectoryName(root)!;
        Environment.SetEnvironmentVariable("BROWSER", Path.Combine(root, "stubs", "GoogleApi", "browser.sh"));
    }

    [Fact]
    public async Task BrowserSignIn_ReturnsTheCodeReceivedOnTheLoopbackCallback()
    {
        var (code, redirectUri) = await new LoopbackLogin(new CallbackListener(), null).RequestAuthorizationCode();
        Assert.Equal("the-code", code);
        Assert.StartsWith("http://localhost:", redirectUri);
    }

    [Fact]
    public async Task BrowserSignIn_RefusesACallbackWithAnotherState()
    {
        await Assert.ThrowsAsync<Exception>(() => new LoopbackLogin(new CallbackListener(), "-1").RequestAuthorizationCode());
    }

    [Fact]
    public async Task TheCallbackPage_IsAnsweredWithConnectionClose()
    {
        var listener = new CallbackListener();
        listener.StartListening();
        try
        {
            // The request task starts before the GET so the listener is already waiting, and it is
            // awaited after the response arrives.
            var request = listener.GetOneRequestAsync();
            using var client = new HttpClient();
            using var response = await client.GetAsync(listener.CallbackUri + "?code=c");
            Assert.Equal("c", (await request).QueryString["code"]);
            // The listener turns keep-alive off, so the response must carry a Connection: close
            // header.
            Assert.True(response.Headers.ConnectionClose);
        }
        finally
        {
            listener.StopListening();
        }
    }
}
