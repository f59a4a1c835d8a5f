/*
 * Builds Google OAuth token requests for the shared AccessTokenRequestor base: one request
 * exchanges an authorization code, the other refreshes an access token. Both start from the client
 * id and secret and post the form to the token endpoint through the base class's
 * CreateRequestMessage.
 */
using System.Net.Http;
using BrireBex.Core.Entity;
using BrireBex.Core.Requestor;
using BrireBex.Google.Constants;

namespace GoogleDrive;

public class GoogleAccessTokenRequestor : BrireBex.Core.Requestor.AccessTokenRequestor
{
    private const string TokenUri = "https://oauth2.googleapis.com/token";
    private string _accessClientId;
    private string _accessClientSecret;

    public GoogleAccessTokenRequestor(HttpClient httpClient, string accessClientId, string accessClientSecret) : base(httpClient)
    {
        this._accessClientId = accessClientId;
        this._accessClientSecret = accessClientSecret;
    }

    private Dictionary<string, string> _GetTokenRequestDatas()
    {
        return new Dictionary<string, string>()
        {
            { GoogleTokenConstants.ClientId(), _accessClientId },
            { GoogleTokenConstants.ClientSecret(), _accessClientSecret }
        };
    }
    
    /// <summary>
    /// genericParameters must hold the authorization code at index 0 and the redirect URI at index
    /// 1; a shorter array throws IndexOutOfRangeException.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForAquire(string[] genericParameters)
    {
        var parameters = this._GetTokenRequestDatas();
        parameters.Add(GoogleTokenConstants.ClientCodeField(), genericParameters[0]);
        parameters.Add(GoogleTokenConstants.ClientRedirectUriField(), genericParameters[1]);
        parameters.Add(GoogleTokenConstants.GrantTypeField(), GoogleTokenConstants.GrantTypeCodeValue());
        
        return CreateRequestMessage(GoogleTokenConstants.BaseUrl(), parameters);
    }

    /// <summary>
    /// genericParameters[0] is the refresh token; an empty array throws IndexOutOfRangeException.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForRefresh(string[] genericParameters)
    {
        var parameters = this._GetTokenRequestDatas();
        parameters.Add(GoogleTokenConstants.GrantTypeField(), GoogleTokenConstants.GrantTypeRefreshValue());
        parameters.Add(GoogleTokenConstants.RefreshTokenField(), genericParameters[0]);
        
        return CreateRequestMessage(GoogleTokenConstants.BaseUrl(), parameters);
    }
    
    /// <summary>
    /// Overwrites the refreshed entity's refresh token with the old one unconditionally, so the
    /// stored refresh token survives a refresh response that lacks one. For example, old token R
    /// and new token null returns an entity holding R.
    /// </summary>
    protected override AccessTokenEntity UpdateRefreshedAccessToken(AccessTokenEntity oldAccessToken, AccessTokenEntity refreshedAccessToken)
    {
        refreshedAccessToken.RefreshToken = oldAccessToken.RefreshToken;
        return refreshedAccessToken;
    }

    public override string GetProvider()
    {
        return GoogleTokenConstants.Provider();
    }

    public override string GetUserinfoUri()
    {
        return GoogleTokenConstants.UserInfoUri();
    }
}
