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
/// What DriveSpaceAccess does before it reads its hidden App.Resources.StringTable (whose texts are not in this
/// code base): the sign-in parts and the parse step of its mappers; and where joining it stops.
/// </summary>
public class GraphTests
{
    /// <summary>
    /// Tokens are keyed by AccountId. Storing a token with an id already present replaces the
    /// earlier one.
    /// </summary>
    private sealed class MemoryTokenStorage : IAccessTokenStorage
    {
        public readonly Dictionary<string, AccessTokenEntity> Tokens = new();
        public Task StoreAccessToken(AccessTokenEntity t) { Tokens[t.AccountId] = t; return Task.CompletedTask; }
        public Task<AccessTokenEntity?> FetchAccessToken(string id) => Task.FromResult(Tokens.GetValueOrDefault(id));
        public Task<AccessTokenEntity?> FetchAccessTokenByProvider(string p) => Task.FromResult(Tokens.Values.FirstOrDefault(t => t.Provider == p));
        public Task<bool> DeleteAccessToken(AccessTokenEntity t) => Task.FromResult(Tokens.Remove(t.AccountId));
        public Task<List<AccessTokenEntity?>> FetchAllAccessTokens() => Task.FromResult(Tokens.Values.ToList<AccessTokenEntity?>());
    }

    [Fact]
    public void JoiningTheTokenManagerStopsAtTheHiddenTexts()
    {
        // as the composition root joins Graph: MicrosoftTokenRequestor's constructor reads AuthScopes,
        // whose initializer reads the table
        var provider = new Auth.AccessTokenManager("client-id", new MemoryTokenStorage(), new HttpClient());
        // Once a type initializer has thrown, the runtime throws TypeInitializationException on
        // every later use of that type in the process, so later tests that touch AuthScopes fail
        // the same way.
        var stop = Assert.Throws<TypeInitializationException>(() => new AccessTokenManager<IOneDriveDriveType>(provider));
        Assert.IsType<NullReferenceException>(stop.InnerException);
    }

    [Fact]
    public void SignInUsesTheLoopbackListenerAndFallsBackToTheSystemBrowser()
    {
        var storage = new MemoryTokenStorage();
        var opener = new BrowserLauncher();
        // Without an opener passed in, the manager makes its own BrowserLauncher. One that is
        // passed in is kept as the same instance.
        Assert.IsType<CallbackListener>(new Auth.AccessTokenManager("c", storage, new HttpClient()).GetCallbackManager());
        Assert.IsType<BrowserLauncher>(new Auth.AccessTokenManager("c", storage, new HttpClient()).GetBrowserOpener());
        Assert.Same(opener, new Auth.AccessTokenManager("c", storage, new HttpClient(), opener).GetBrowserOpener());
    }

    [Fact]
    public void MalformedGraphReplyIsAnErrorNotAnEmptyList()
    {
        // A gateway error page stands for any reply that is not JSON. Mapping it must throw, so a
        // failed call cannot look like an empty folder or share list.
        const string html = "<html>502 Bad Gateway</html>";
        Assert.ThrowsAny<JsonException>(() => new DriveFileMapper(NullLogger<DriveFileMapper>.Instance).MapMultiple(html));
        Assert.ThrowsAny<JsonException>(() => new FilePermissionMapper(NullLogger<FilePermissionMapper>.Instance).MapMultiple(html));
        Assert.ThrowsAny<JsonException>(() => new ConnectionMapper().MapSingle(html));
    }
}
