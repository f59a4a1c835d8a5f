/*
 * Gets access tokens over HTTP through the authorization-code and refresh-token flows, and fills
 * them with account data. A subclass supplies the request builders, the userinfo URI, the provider
 * name and how a refreshed token merges with the old one. The base class sends the request, parses
 * the JSON body into an AccessTokenEntity, then calls the userinfo endpoint with the new token to
 * fill AccountId and Provider. Acquire and refresh share this path and differ only in the builder
 * and the strings passed to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using BrireBex.Core.Entity;
using BrireBex.Core.Factory;

namespace BrireBex.Core.Requestor;

public abstract class AccessTokenRequestor : IAccessTokenRequestor
{
    protected HttpRequestMessageFactory httpFactory;
    protected HttpClient _client;

    public AccessTokenRequestor(HttpClient client)
    {
        httpFactory = new HttpRequestMessageFactory();
        _client= client;
    }

    /// <summary>
    /// A non-success status throws before user data is fetched, and a failed userinfo call also
    /// throws, so a returned token always carries AccountId and Provider.
    /// </summary>
    protected async Task<AccessTokenEntity> RequestAccessToken(Func<string[],HttpRequestMessage> RequestGenerator, params string[] param)
    {
        var request = RequestGenerator(param);
        var response = await _client.SendAsync(request);
        AccessTokenEntity accessToken;
        if (response.IsSuccessStatusCode)
        {
            var responseBody = await response.Content.ReadAsStringAsync();
            accessToken = JsonSerializer.Deserialize<AccessTokenEntity>(responseBody)!;
        }
        else
        {
            throw new Exception("Error while requesting the access token");
        }
        var userData = await RequestUserData(httpFactory, accessToken);
        // AccountId is the key the token manager later uses to look the token up in storage.
        accessToken.AccountId = userData.Id;
        accessToken.Provider = GetProvider();
        return accessToken;
    }

    public virtual async Task<AccessTokenEntity> AcquireAccessTokenAsync(string authorizationCode, string redirectUri)
    {
        return await RequestAccessToken(GenerateRequestForAquire, authorizationCode, redirectUri);
    }

    public async Task<AccessTokenEntity> RefreshAccessTokenAsync(AccessTokenEntity accessToken)
    {
        var refreshToken = accessToken.RefreshToken;
        // The newly requested token is not returned as is; the subclass merge decides how it
        // combines with the original entity.
        var refreshed = await RequestAccessToken(GenerateRequestForRefresh, refreshToken!);
        return UpdateRefreshedAccessToken(accessToken, refreshed);
    }

    protected HttpRequestMessage CreateRequestMessage(string hostUri, Dictionary<string, string> body)
    {
        return httpFactory.HttpRequesterForAccessToken(HttpMethod.Post, hostUri, body);
    }

    /// <summary>
    /// Sends the userinfo GET synchronously and links the parsed user back to the token. A failed
    /// status throws, which aborts the enclosing acquire or refresh.
    /// </summary>
    protected async Task<UserEntity> RequestUserData(HttpRequestMessageFactory httpFactory, AccessTokenEntity accessToken)
    {
        var requestUri = GetUserinfoUri();
        var request = httpFactory.HttpRequesterDefault(HttpMethod.Get, requestUri, accessToken.AccessToken);
        UserEntity userEntity = null;
        var response = _client.Send(request);
        if (response.IsSuccessStatusCode)
        {
            StreamReader sr = new StreamReader(response.Content.ReadAsStream());
            userEntity = JsonSerializer.Deserialize<UserEntity>(sr.ReadToEnd())!;
        }
        else
        {
            throw new Exception("Error while requesting user data.");
        }
        userEntity!.AccessToken = accessToken;
        return userEntity;
    }

    protected abstract HttpRequestMessage GenerateRequestForAquire(string[] param);
    protected abstract HttpRequestMessage GenerateRequestForRefresh(string[] param);

    //To maintain compatibility between the refresh tokens of different apis
    protected abstract AccessTokenEntity UpdateRefreshedAccessToken(AccessTokenEntity originalAccessToken, AccessTokenEntity newAccessToken);

    public abstract string GetProvider();
    public abstract string GetUserinfoUri();

}
