namespace BrireBex.Core.Provider;

/// <summary>
/// Supplies the base URL of the tenant, for providers whose API is tenant-specific.
/// </summary>
public interface IDriveTenantUrlProvider
{
    /// <summary>
    /// Retrieves the tenant's URL asynchronously.
    /// </summary>
    /// <returns>The URL associated with the tenant.</returns>
    Task<string> GetTenantUrl();
}
