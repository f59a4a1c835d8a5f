/*
 * Supplies the shared parts of an access token manager provider: it holds the HttpClient, token
 * storage and tenant URL provider passed in by the subclass constructor. Subclasses supply only
 * the access token requestor. Browser opener and user auth objects are created fresh on each call,
 * and no callback manager is offered.
 */
using BrireBex.Core.Auth;
using BrireBex.Core.Entity;
using BrireBex.Core.Provider;
using BrireBex.Core.Storage;
using BrireBex.Core.Utils;

namespace App.Caching
{
    public abstract class AccessTokenManagerProviderBase<TDrive> : IAccessTokenManagerProvider<TDrive> where TDrive : IDriveType{

        private IAccessTokenStorage _accessTokenStorage;
        /// <summary>
        /// Exposed to subclasses so the requestor they build can reuse this client and tenant URL
        /// provider.
        /// </summary>
        protected readonly HttpClient httpClient;
        protected readonly IDriveTenantUrlProvider tenantUrlProvider;

        protected AccessTokenManagerProviderBase(HttpClient httpClient, IAccessTokenStorage accessTokenStorage, IDriveTenantUrlProvider fileApiUrlProvider)
        {
            this.httpClient = httpClient;
            _accessTokenStorage = accessTokenStorage;
            tenantUrlProvider = fileApiUrlProvider;
        }

        public IAccessTokenStorage GetAccessTokenStorage()
        {
            return _accessTokenStorage;
        }

        public IBrowserOpener GetBrowserOpener()
        {
            return new AuthCallback.BrowserLauncher();
        }

        public ICallbackManager GetCallbackManager()
        {
            // Callers must not expect a callback manager from this provider; every call throws.
            throw new NotSupportedException();
        }

        public abstract BrireBex.Core.Requestor.IAccessTokenRequestor GetAccessTokenRequestor();

        public IUserAuth GetUserAuth()
        {
            return new UserAuth();
        }
    }
}
