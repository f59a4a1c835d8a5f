using BrireBex.Core.Entity;

namespace BrireBex.Core.TokenManager;

/// <summary>
/// Holds the current token for one drive type. GetAccessToken may return null.
/// </summary>
public interface IAccessTokenManager<T> where T : IDriveType
{
    public Task<AccessTokenEntity?> GetAccessToken();
    public Task<AccessTokenEntity> SetAccessToken(AccessTokenEntity accessTokenEntity);
    /// <summary>
    /// Looks up the token by user id. May return null.
    /// </summary>
    public Task<AccessTokenEntity?> CheckAccessToken(string userId);
    /// <summary>
    /// Removes an access token from the token manager.
    /// The access token may be in one or more storages.
    /// This method ensures that the access token is deleted in all storages where it resides, without restrictions on the source of the removal process.
    /// </summary>
    /// <param name="toekn"> The user token</param>
    public Task<bool> RemoveAccessToken(AccessTokenEntity toekn);
}
