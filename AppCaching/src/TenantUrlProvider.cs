/*
 * Holds the tenant URL set through PrepareDrive. GetTenantUrl fails until that call has stored a
 * non-empty first setting, so preparation must come first.
 */
using BrireBex.Core.Provider;
using Resources;

namespace App.Caching
{
    public class TenantUrlProvider : IDriveTenantUrlProvider, IPreparableDriveClient
    {
        string _tenantUrl;

        /// <summary>
        /// Being async, the exception is raised through the returned task rather than at the call.
        /// </summary>
        public async Task<string> GetTenantUrl() 
        {
            if (string.IsNullOrEmpty(_tenantUrl))
            {
                throw new Exception(StringTable.GetString46());
            }

            return _tenantUrl;
        }

        public void PrepareDrive(params string[]? settings)
        {
            // Null or empty settings leave any earlier URL in place.
            if (settings != null && settings.Length > 0)
            {
                _tenantUrl = settings[0];
            }
        }
    }
}
