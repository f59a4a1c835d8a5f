/*
 * Returns a fixed tenant URL from StringTable; the method never awaits, so its task completes
 * synchronously.
 */
using BrireBex.Core.Provider;
using System.Threading.Tasks;
using App.Localization2;

namespace App.Providers
{
    public class TenantUrlProvider : IDriveTenantUrlProvider
    {
        public async Task<string> GetTenantUrl()
        {
            return StringTable.Ki();
        }
    }
}
