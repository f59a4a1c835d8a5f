/*
 * Builds a map of query parameters for an authorization request and passes it to an injected
 * browser opener, together with a target address read from the string table. The client id and
 * scope list are fixed at construction, while the port and state change with each call.
 */
using System.Collections.Generic;
using App.Resources;
using BrireBex.Core.Auth;
using BrireBex.Core.Utils;

namespace DriveSpaceAccess;

public class BrowserLoginAuth : UserAuth
{
    private const string OAUTH_MICROSOFT_AUTHORIZE_URL = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";

    private readonly IBrowserOpener browserOpenerRef;
    private readonly string[] defaultScopes;

    private readonly string oauthClientId;

    /// <summary>
    /// Uses the four default scopes when no scope list is given.
    /// </summary>
    public BrowserLoginAuth(ICallbackManager callbackManager, IBrowserOpener browserOpener, string oauthClientId) :
        this(callbackManager, browserOpener, oauthClientId, AuthScopes.DefaultScopes)
    {
    }

    public BrowserLoginAuth(ICallbackManager callbackManager, IBrowserOpener browserOpener, string oauthClientId,
        string[] defaultScopes) : base(callbackManager)
    {
        this.browserOpenerRef = browserOpener;
        this.oauthClientId = oauthClientId;
        this.defaultScopes = defaultScopes;
    }

    public override void OpenBrowserOnLoginPage(int port, string state)
    {
        var queryParams = new Dictionary<string, string>();
        queryParams.Add(StringTable.GetString0(), oauthClientId);
        queryParams.Add(StringTable.GetString79(), StringTable.GetString1());
        queryParams.Add(StringTable.GetString2(), state);
        queryParams.Add(StringTable.GetString80(), StringTable.GetString81());
        // Scopes go out as a single space-separated value, so scopes a and b become "a b".
        queryParams.Add(StringTable.GetString5(), string.Join(' ', defaultScopes));
        queryParams.Add(StringTable.GetString82(), port.ToString());
        browserOpenerRef.OpenBrowserOnUrl(StringTable.GetString83(), queryParams);
    }
}
