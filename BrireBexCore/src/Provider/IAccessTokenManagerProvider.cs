/*
 * For one drive type, supplies the parts of the token flow: token storage, token requestor, user
 * login, callback listener and browser opener.
 */
using BrireBex.Core.Auth;
using BrireBex.Core.Entity;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;
using BrireBex.Core.Utils;

namespace BrireBex.Core.Provider;

public interface IAccessTokenManagerProvider<T> where T : IDriveType
{
    IAccessTokenStorage GetAccessTokenStorage();
    IAccessTokenRequestor GetAccessTokenRequestor();
    IUserAuth GetUserAuth();
    ICallbackManager GetCallbackManager();
    IBrowserOpener GetBrowserOpener();
}
