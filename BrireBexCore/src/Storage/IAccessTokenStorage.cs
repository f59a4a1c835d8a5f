/*
 * Persists access tokens and looks them up by account id or provider name. Lookups may return
 * null, and deletion returns a bool.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Storage;

public interface IAccessTokenStorage
{
    public Task StoreAccessToken(AccessTokenEntity accessToken);
    public Task<AccessTokenEntity?> FetchAccessToken(string accountId);
    public Task<AccessTokenEntity?> FetchAccessTokenByProvider(string provider);
    public Task<bool> DeleteAccessToken(AccessTokenEntity token);
    public Task<List<AccessTokenEntity?>> FetchAllAccessTokens();
}
