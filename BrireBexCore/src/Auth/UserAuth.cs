using System.Security.Cryptography;
using System.Web;
using BrireBex.Core.Utils;

namespace BrireBex.Core.Auth;

/// <summary>
/// Runs the browser login with a local callback listener and returns the authorization code with
/// the callback URI used.
/// </summary>
public abstract class UserAuth: IUserAuth
{
    private readonly ICallbackManager callbackManager;

    public UserAuth(ICallbackManager callbackManager)
    {
        this.callbackManager = callbackManager;
    }

    /// <summary>
    /// Generate a random state.
    /// </summary>
    /// <returns> An integer representing the state. </returns>
    protected int GenerateRandomState()
    {
        // The upper bound is exclusive, so the state lies in 0 to int.MaxValue - 1.
        return RandomNumberGenerator.GetInt32(int.MaxValue);
    }
    
    /// <summary>
    /// Open a browser on the login page.
    /// </summary>
    /// <param name="state"> State that the login page must send back to the callback.</param>
    /// <param name="callbackUri"> Uri on which the login page redirects. </param>
    public abstract void OpenBrowserOnLoginPage(int state, string callbackUri);

    /// <summary>
    /// Format a request url in a dictionary.
    /// </summary>
    /// <param name="rawUrlToParse"> The url to format.</param>
    /// <returns>Dictionary which represent the url query</returns>
    private Dictionary<string, string> ParseUrlToDictionary(string rawUrlToParse)
    {
        // Drops the first two characters of the raw URL before parsing the query. For
        // "/?code=a&state=5" this leaves "code=a&state=5". A shorter prefix would leave junk in
        // the first key.
        var urlToParse = rawUrlToParse.Substring(2, rawUrlToParse.Length - 2);
        var nvc = HttpUtility.ParseQueryString(urlToParse);
            
        return nvc.AllKeys.ToDictionary(k => k, k => nvc[k]);
    }

    /// <summary>
    /// Item1 is the code and may be null, after a timeout or a callback with no "code". Item2 is
    /// the callback URI, which token acquisition needs as redirectUri.
    /// </summary>
    public async Task<Tuple<string, string>> RequestAuthorizationCode()
    {
        try
        {
            // The listener has to be running before the browser opens, or the redirect could
            // arrive with nothing listening.
            this.callbackManager.StartListening();
        }
        catch
        {
            throw new Exception("Error while starting the callback");
        }


        string callbackUri = callbackManager.CallbackUri;
        int state = GenerateRandomState();
        string? authCode = null;
        
        try
        {
            this.OpenBrowserOnLoginPage(state, callbackUri);

            try
            {
                var requestTask = this.callbackManager.GetOneRequestAsync();

                // Waits at most 60000 ms. On timeout the request task is left pending and authCode
                // stays null.
                if (await Task.WhenAny(requestTask, Task.Delay(60000)) == requestTask) //Timeout of one minute
                {
                    var responseQueryStringsValues = ParseUrlToDictionary(requestTask.Result.RawUrl.ToString());

                    // The state sent back must equal the one generated for this login, or the
                    // response is rejected.
                    if (responseQueryStringsValues.TryGetValue("state", out var session) &&
                        session == state.ToString())
                    {
                        responseQueryStringsValues.TryGetValue("code", out authCode);
                    }
                    else
                    {
                        throw new Exception("The response receive didn't contain the state");
                    }
                }
                
                // Reached on success and on timeout. When an exception is thrown above, this call
                // is skipped.
                this.callbackManager.StopListening();
            }
            catch
            {
                // Any failure inside, the state mismatch included, is replaced by this message and
                // then by the outer one.
                throw new Exception("Error while receipt the request form auth service");
            }
        }
        catch
        {
            throw new Exception("Error while openning the browser");
        }
        
        return new Tuple<string, string>(authCode, callbackUri);
    }
}
