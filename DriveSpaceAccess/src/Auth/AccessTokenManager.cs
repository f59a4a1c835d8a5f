/*
 * Supplies the auth pieces for one authority: a token requestor, the injected token storage, a
 * browser opener, a callback listener and a browser-based login. It also runs the interactive flow
 * that turns scopes into a token. GetAccessTokenAsync first obtains an authorization code through
 * a browser login, then exchanges it using the same HTTP client and authority. The storage and
 * client are shared by everything it hands out, while requestors, listeners and logins are created
 * fresh on each call.
 */
namespace Auth;

using App.Resources;
using AuthCallback;
using BrireBex.Core.Auth;
using BrireBex.Core.Entity;
using BrireBex.Core.Exceptions;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;
using BrireBex.Core.Utils;
using DriveSpaceAccess;
using System.Net.Http;
using System.Threading.Tasks;

public class AccessTokenManager : IAccessTokenManagerProvider<IOneDriveDriveType>
{
    private readonly string _authority;
    private readonly IAccessTokenStorage _storage;
    private readonly HttpClient _httpClient;
    private readonly IBrowserOpener? _browserOpener;

    public AccessTokenManager(string authority, IAccessTokenStorage storage, HttpClient client)
    {
        _authority = authority;
        _storage = storage;
        _httpClient = client;
    }

    /// <summary>
    /// A null browserOpener is allowed; GetBrowserOpener then falls back to a new BrowserLauncher.
    /// </summary>
    public AccessTokenManager(string authority, IAccessTokenStorage storage, HttpClient client, IBrowserOpener? browserOpener = null)
        : this(authority, storage, client)
    {
        _browserOpener = browserOpener;
    }

    public IAccessTokenRequestor GetAccessTokenRequestor()
    {
        return new MicrosoftTokenRequestor(_httpClient, _authority);
    }

    public IAccessTokenStorage GetAccessTokenStorage()
    {
        return _storage;
    }

    public IBrowserOpener GetBrowserOpener()
    {
        // Without an injected opener, each call returns a separate BrowserLauncher instance.
        return _browserOpener ?? new BrowserLauncher();
    }

    public ICallbackManager GetCallbackManager()
    {
        return new CallbackListener();
    }

    public IUserAuth GetUserAuth()
    {
        return new BrowserLoginAuth(GetCallbackManager(), GetBrowserOpener(), _authority);
    }

    public async Task<AccessTokenEntity?> GetAccessTokenAsync(string[] scopes)
    {
        var r = await new BrowserLoginAuth(GetCallbackManager(), GetBrowserOpener(), _authority, scopes).RequestAuthorizationCode();

        // A null first item is treated as refused consent; the message appends the scopes joined
        // by spaces, so scopes {"a","b"} add "a b".
        if (r.Item1 == null)
        {
            throw new ApimConsentDeniedException(StringTable.GetString103() + string.Join(' ', scopes));
        }

        // The code and the second item from the login result are both passed to the exchange,
        // which uses the same scopes as the login.
        return await new MicrosoftTokenRequestor(_httpClient, _authority, scopes).AcquireAccessTokenAsync(r.Item1, r.Item2);
    }
}
