/*
 * Holds the current access token for one drive type and hands callers a usable one. A held token
 * is refreshed when expired; with none held, the user is sent through authorization to obtain one.
 * The requestor, storage and user-auth collaborators come from the provider at construction. Token
 * changes go through the AccessToken property, which persists non-null values, so acquired,
 * refreshed and fetched tokens are all written to storage.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using BrireBex.Core.Auth;
using BrireBex.Core.Entity;
using BrireBex.Core.Exceptions;
using BrireBex.Core.Factory;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Storage;

namespace BrireBex.Core.TokenManager;

public class AccessTokenManager<T> : IAccessTokenManager<T> where T : IDriveType
{
    private AccessTokenEntity? _accessToken;
    private AccessTokenEntity? AccessToken
    {
        get { return _accessToken; }
        set
        {
            // Storage is written only when the new value differs from the held one by !=.
            // Assigning null clears the field without deleting anything from storage.
            if(_accessToken != value)
            {
                _accessToken = value;
                if(_accessToken != null)
                {
                    accessTokenStorage.StoreAccessToken(_accessToken);
                }
            }
        }
    }
    private IAccessTokenRequestor accessTokenRequestor;
    private IAccessTokenStorage accessTokenStorage;
    private IUserAuth userAuth;

    public AccessTokenManager(IAccessTokenManagerProvider<T> accessTokenManagerProvider)
    {
        accessTokenRequestor = accessTokenManagerProvider.GetAccessTokenRequestor();
        accessTokenStorage = accessTokenManagerProvider.GetAccessTokenStorage();
        userAuth = accessTokenManagerProvider.GetUserAuth();
    }

    public async Task<AccessTokenEntity?> SetAccessToken(AccessTokenEntity accessTokenEntity)
    {
        AccessToken = accessTokenEntity;
        await GetAccessToken();
        return AccessToken;
    }

    public async Task<AccessTokenEntity?> GetAccessToken()
    {
        if (AccessToken != null)
        {
            await TryRefreshAccessToken();
        }
        else
        {
            await InitAccessToken();
        }
        return AccessToken;
    }

    /// <summary>
    /// After interactive acquisition, a stored token for the same account, if one exists, replaces
    /// the new one before the expiry check. Any failure in these steps surfaces as ApimException.
    /// </summary>
    private async Task InitAccessToken()
    {
        try
        {
            await AcquireAccessToken();
            var tokenFetched = await accessTokenStorage.FetchAccessToken(AccessToken!.AccountId!);
            if (tokenFetched != null)
            {
                AccessToken = tokenFetched;
            }
            await TryRefreshAccessToken();
        }
        catch (Exception)
        {
            throw new ApimException("L'utilisateur ne s'est pas connecté");
        }
    }

    private async Task TryRefreshAccessToken()
    {
        // An ExpiresAt of zero skips refreshing. Otherwise it is compared with the current Unix
        // time in seconds, so ExpiresAt 1000 at time 1001 triggers a refresh.
        if (AccessToken!.ExpiresAt != 0)
        {
            if (AccessToken.ExpiresAt < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                AccessToken = await accessTokenRequestor.RefreshAccessTokenAsync(AccessToken);
            }
        }
    }

    private async Task AcquireAccessToken()
    {
        var authCodeAndRedirectUri = await userAuth.RequestAuthorizationCode();
        AccessToken = await accessTokenRequestor.AcquireAccessTokenAsync(authCodeAndRedirectUri.Item1, authCodeAndRedirectUri.Item2);
    }

    public async Task<AccessTokenEntity?> CheckAccessToken(string userId)
    {
        // If storage has nothing for this user, the null token sends GetAccessToken into
        // interactive acquisition.
        AccessToken = await accessTokenStorage.FetchAccessToken(userId);
        await GetAccessToken();
        return AccessToken;
    }

    public async Task<bool> RemoveAccessToken(AccessTokenEntity token)
    {
        try
        {
            // Deletes the token the manager currently holds. A false result or an exception
            // returns false and leaves that token held.
            if (!await accessTokenStorage.DeleteAccessToken(AccessToken!))
            {
                return false;
            }
            AccessToken = null;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
