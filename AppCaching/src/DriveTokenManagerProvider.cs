/*
 * Ties the token-manager base to INextcloudDrive. Each GetAccessTokenRequestor call builds a new
 * DriveAccessTokenRequestor from the shared HttpClient, the tenant URL provider and a fresh
 * browser opener.
 */
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;
using Microsoft.Extensions.Logging;

namespace App.Caching
{
    public class DriveTokenManagerProvider : AccessTokenManagerProviderBase<INextcloudDrive>
    {
        public DriveTokenManagerProvider(HttpClient httpClient, IAccessTokenStorage accessTokenStorage, IDriveTenantUrlProvider fileApiUrlProvider) : base(httpClient, accessTokenStorage, fileApiUrlProvider)
        {
        }

        public override IAccessTokenRequestor GetAccessTokenRequestor() {
            return new DriveAccessTokenRequestor(httpClient, tenantUrlProvider, GetBrowserOpener());
        }
    }
}
