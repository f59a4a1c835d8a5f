/*
 * Assembles the Google authentication pieces from one set of client credentials: a token
 * requestor, the injected token storage, a browser opener and a callback listener. GetUserAuth
 * combines these into a GoogleUserAuth. The requestor, callback listener and user auth are created
 * anew on each call, while storage and the HTTP client are the instances given to the constructor.
 */
namespace GoogleDrive;

using BrireBex.Core.Auth;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;
using BrireBex.Core.Utils;
using System.Net.Http;
using AuthCallback;

public class GoogleAccessTokenManagerProvider : IAccessTokenManagerProvider<Google>
{
    private string _accessClientId;
    private HttpClient _client;
    private string _accessClientSecret;
    private IAccessTokenStorage _accessTokenStorage;
    private string? _port;
    private IBrowserOpener? _browserOpener;

    public GoogleAccessTokenManagerProvider(HttpClient httpClient, string _accessClientId, string accessClientSecret,
        IAccessTokenStorage accessTokenStorage, string? port = null, IBrowserOpener browserOpener = null)
    {
        this._accessClientId = _accessClientId;
        this._accessClientSecret = accessClientSecret;
        this._accessTokenStorage = accessTokenStorage;
        this._client = httpClient;
        this._port = port;
        this._browserOpener = browserOpener;
    }

    public IAccessTokenRequestor GetAccessTokenRequestor()
    {
        return new GoogleAccessTokenRequestor(_client, _accessClientId, _accessClientSecret);
    }

    public IAccessTokenStorage GetAccessTokenStorage()
    {
        return _accessTokenStorage;
    }

    public IBrowserOpener GetBrowserOpener()
    {
        // Falls back to a new BrowserLauncher when no opener was injected, which is what the
        // default null argument gives.
        return _browserOpener ?? new BrowserLauncher();
    }

    public ICallbackManager GetCallbackManager()
    {
        return new CallbackListener();
    }

    /// <summary>
    /// The scopes are left to GoogleUserAuth's defaults; the callback listener picks its own port.
    /// </summary>
    public IUserAuth GetUserAuth()
    {
        return new GoogleUserAuth(
            this.GetCallbackManager(),
            this.GetBrowserOpener(),
            _accessClientId
        );
    }
}
