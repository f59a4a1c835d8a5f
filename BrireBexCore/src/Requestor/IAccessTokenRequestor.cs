/*
 * Exchanges an authorization code and its redirect URI for a token, refreshes a token, and names
 * its provider.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Requestor;

public interface IAccessTokenRequestor
{
    public Task<AccessTokenEntity> AcquireAccessTokenAsync(string authorizationCode, string redirectUri);
    public Task<AccessTokenEntity> RefreshAccessTokenAsync(AccessTokenEntity accessToken);
    public string GetProvider();
}
