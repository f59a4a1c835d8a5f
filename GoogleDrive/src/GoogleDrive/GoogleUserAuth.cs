/*
 * Builds the Google login request and opens it in a browser. It sends the client ID, redirect URI,
 * state and scopes as query pairs. The scopes default to three fixed strings. A scopes argument
 * replaces them, split on commas without trimming, so "a,b" becomes ["a", "b"] but "a, b" keeps "
 * b" with its leading space. Before the browser opens, the scopes are joined back together with
 * single spaces.
 */
using System.Collections.Generic;
using BrireBex.Core.Auth;
using BrireBex.Core.Utils;

namespace GoogleDrive;

public class GoogleUserAuth : UserAuth
{
    private const string AuthorizationUrl = "https://accounts.google.com/o/oauth2/v2/auth";

    private IBrowserOpener browserOpener;
    private string clientId;
    private string[] scopes = new[] { App.Strings.GoogleApiStrings.GetString73(), App.Strings.GoogleApiStrings.GetString74(), App.Strings.GoogleApiStrings.GetString75() };

    public GoogleUserAuth(ICallbackManager callbackManager, IBrowserOpener browserOpener, string clientId, string scopes = null) :
        base(callbackManager) {
        this.browserOpener = browserOpener;
        this.clientId = clientId;
        if (scopes != null) {
            // Passing "" gives a one-element array holding "", not an empty array.
            this.scopes = scopes.Split(',');
        }
    }

    public override void OpenBrowserOnLoginPage(int state, string redirectUri) {
        var dictionary = new Dictionary<string, string>();
        dictionary.Add(App.Strings.GoogleApiStrings.GetString0(), this.clientId);
        dictionary.Add(App.Strings.GoogleApiStrings.GetString3(), redirectUri);
        dictionary.Add(App.Strings.GoogleApiStrings.GetString76(), App.Strings.GoogleApiStrings.GetString2());
        // Rejoins the scopes with spaces, so ["a", "b"] is sent as "a b".
        dictionary.Add(App.Strings.GoogleApiStrings.GetString77(), string.Join(' ', this.scopes));
        // The int state is sent as its decimal text, for example 42 becomes "42".
        dictionary.Add(App.Strings.GoogleApiStrings.GetString78(), state.ToString());
        dictionary.Add(App.Strings.GoogleApiStrings.GetString79(), App.Strings.GoogleApiStrings.GetString80());
        this.browserOpener.OpenBrowserOnUrl(App.Strings.GoogleApiStrings.GetString81(), dictionary);
    }
}
