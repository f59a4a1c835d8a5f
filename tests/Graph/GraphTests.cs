using System.Net.Http;
using System.Text.Json;
using Auth;
using AuthCallback;
using BrireBex.Core.Entity;
using BrireBex.Core.Storage;
using BrireBex.Core.TokenManager;
using DriveSpaceAccess;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests.Graph;

/// <summary>
/// What 010 does before it reads its hidden App.Resources.StringTable (which stays unfilled):
/// keeping and handing back a Microsoft token, local sign-out, the consent guard, the scope sets,
/// and the parse step of its mappers. GraphDriveRequestor is not built here: its field
/// initializers read the table.
/// </summary>
public class GraphTests
{
    private sealed class MemoryTokenStorage : IAccessTokenStorage
    {
        public readonly Dictionary<string, AccessTokenEntity> Tokens = new();
        public Task StoreAccessToken(AccessTokenEntity t) { Tokens[t.AccountId] = t; return Task.CompletedTask; }
        public Task<AccessTokenEntity?> FetchAccessToken(string id) => Task.FromResult(Tokens.GetValueOrDefault(id));
        public Task<AccessTokenEntity?> FetchAccessTokenByProvider(string p) => Task.FromResult(Tokens.Values.FirstOrDefault(t => t.Provider == p));
        public Task<bool> DeleteAccessToken(AccessTokenEntity t) => Task.FromResult(Tokens.Remove(t.AccountId));
        public Task<List<AccessTokenEntity?>> FetchAllAccessTokens() => Task.FromResult(Tokens.Values.ToList<AccessTokenEntity?>());
    }

    /// <summary>Counts requests and refuses them: none of these jobs may reach the network.</summary>
    private sealed class NoNetwork : HttpMessageHandler
    {
        public int Calls;
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken c) { Calls++; throw new HttpRequestException("unexpected request"); }
        protected override HttpResponseMessage Send(HttpRequestMessage r, CancellationToken c) { Calls++; throw new HttpRequestException("unexpected request"); }
    }

    private static (AccessTokenManager<IOneDriveDriveType>, MemoryTokenStorage, NoNetwork) Join()
    {
        var storage = new MemoryTokenStorage();
        var net = new NoNetwork();
        var provider = new Auth.AccessTokenManager("client-id", storage, new HttpClient(net));
        return (new AccessTokenManager<IOneDriveDriveType>(provider), storage, net);
    }

    private static AccessTokenEntity Token(long expiresAt) =>
        new() { AccountId = "acc-1", AccessToken = "tok", RefreshToken = "ref", Email = "u@example.org", ExpiresAt = expiresAt };

    [Theory]
    [InlineData(false)] // ExpiresAt 0: no expiry known
    [InlineData(true)]  // expires in an hour
    public async Task SavedAccountIsReconnectedWithoutSignInOrRefresh(bool hasExpiry)
    {
        var (manager, storage, net) = Join();
        var saved = Token(hasExpiry ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 : 0);
        storage.Tokens[saved.AccountId] = saved;

        var token = await manager.CheckAccessToken("acc-1");

        Assert.Same(saved, token);
        Assert.Equal(0, net.Calls);
    }

    [Fact]
    public async Task LogoutRemovesTheStoredTokenLocally()
    {
        var (manager, storage, net) = Join();
        // Logout never reaches the requestor, and GraphDriveRequestor cannot be built without the table.
        var client = new DriveSpaceClient(manager, null!);
        await client.SetAccessToken(Token(0));
        Assert.True(storage.Tokens.ContainsKey("acc-1"));

        Assert.True(await client.LogoutUserAsync());

        Assert.Empty(storage.Tokens);
        Assert.Equal(0, net.Calls);
    }

    [Fact]
    public async Task ConsentWithoutSecondSignInFailsBeforeAnySignIn()
    {
        var (manager, storage, net) = Join();
        var client = new DriveSpaceClient(manager, null!);

        await Assert.ThrowsAsync<InvalidOperationException>(client.RequestDriveSpacesConsentAsync);

        Assert.Empty(storage.Tokens);
        Assert.Equal(0, net.Calls);
    }

    [Fact]
    public void ConsentAsksForEveryDefaultScopeAndOneMore()
    {
        Assert.Equal(AuthScopes.DefaultScopes.Length + 1, AuthScopes.AllScopes.Length);
        Assert.Equal(AuthScopes.DefaultScopes, AuthScopes.AllScopes[..^1]);
    }

    [Fact]
    public void SignInUsesTheLoopbackListenerAndFallsBackToTheSystemBrowser()
    {
        var storage = new MemoryTokenStorage();
        var opener = new BrowserLauncher();
        Assert.IsType<CallbackListener>(new Auth.AccessTokenManager("c", storage, new HttpClient()).GetCallbackManager());
        Assert.IsType<BrowserLauncher>(new Auth.AccessTokenManager("c", storage, new HttpClient()).GetBrowserOpener());
        Assert.Same(opener, new Auth.AccessTokenManager("c", storage, new HttpClient(), opener).GetBrowserOpener());
    }

    [Fact]
    public void MalformedGraphReplyIsAnErrorNotAnEmptyList()
    {
        const string html = "<html>502 Bad Gateway</html>";
        Assert.ThrowsAny<JsonException>(() => new DriveFileMapper(NullLogger<DriveFileMapper>.Instance).MapMultiple(html));
        Assert.ThrowsAny<JsonException>(() => new FilePermissionMapper(NullLogger<FilePermissionMapper>.Instance).MapMultiple(html));
        Assert.ThrowsAny<JsonException>(() => new ConnectionMapper().MapSingle(html));
    }
}
