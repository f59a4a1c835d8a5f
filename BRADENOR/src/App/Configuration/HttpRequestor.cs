using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BRADENOR.Models;
using Microsoft.Extensions.Configuration;

namespace SELSAVIA.Requestor.Requestor;

/// <summary>
/// Signs a request to the account API with the account's certificate.
/// </summary>
public interface IRequestAuthenticator
{
    void Authenticate(HttpRequestMessage http);
    bool CanAuthenticate();
}

/// <summary>
/// The account API: file keys, certificate requests, groups and key backups.
/// </summary>
public interface IHttpRequestor
{
    Task<HttpResponseMessage> GetFileKey(IRequestAuthenticator authenticator, string fileId);
    Task<HttpResponseMessage> SaveFileKeys(IRequestAuthenticator authenticator, AesRemoteGuestListDto guestList);
    Task<HttpResponseMessage> SendCSR(string csrPem, Guid? requestId);
    Task<HttpResponseMessage> SendCertificate(IRequestAuthenticator authenticator, string certificate, Contact contact);
    Task<HttpResponseMessage> GetUserGroups(IRequestAuthenticator authenticator);
    Task<HttpResponseMessage> GetGroupKey(IRequestAuthenticator authenticator, string groupName);
    Task<HttpResponseMessage> SaveKeyPostAsync(string email, string backupJson, IRequestAuthenticator authenticator);
    Task<HttpResponseMessage> SendRequestRecoverAccount(string email);
    /// <summary>
    /// The server address the user gave, as an absolute https address without a trailing slash;
    /// null when none is set.
    /// </summary>
    Task<string> AdaptProvidedServerUrl();
}

/// <summary>
/// The AES key of a file and the guests (e-mail -> keep groups) allowed to fetch it.
/// </summary>
public class AesRemoteGuestListDto
{
    [JsonPropertyName("aesKey")]
    public byte[] AesKey { get; set; }

    [JsonPropertyName("fileId")]
    public string FileId { get; set; }

    [JsonPropertyName("filename")]
    public string Filename { get; set; }

    [JsonPropertyName("guestList")]
    public Dictionary<string, bool> GuestList { get; set; }
}

public static class HttpContentExtensions
{
    /// <summary>
    /// The body as text; a body that is a JSON string literal gives the string it holds.
    /// </summary>
    public static async Task<string> ReadStringValueAsync(this HttpContent content)
    {
        string text = await content.ReadAsStringAsync();
        return text.StartsWith('"') ? JsonSerializer.Deserialize<string>(text) : text;
    }
}

/// <summary>
/// IHttpRequestor over HttpClient. The server address is the setting ApiUrl (environment
/// SELSAVIA_ApiUrl); each request is signed by the authenticator passed in, when it can sign.
/// </summary>
public class HttpRequestor : IHttpRequestor
{
    public const string ServerUrlSetting = "ApiUrl";

    private readonly HttpClient _httpClient;
    private readonly IConfiguration _configuration;

    public HttpRequestor(HttpClient httpClient, IConfiguration configuration)
    {
        _httpClient = httpClient;
        _configuration = configuration;
    }

    public Task<string> AdaptProvidedServerUrl()
    {
        string url = _configuration[ServerUrlSetting];
        if (string.IsNullOrWhiteSpace(url))
            return Task.FromResult<string>(null);
        url = url.Trim().TrimEnd('/');
        if (!url.Contains("://", StringComparison.Ordinal))
            url = Uri.UriSchemeHttps + "://" + url;
        return Task.FromResult(url);
    }

    public Task<HttpResponseMessage> GetFileKey(IRequestAuthenticator authenticator, string fileId) =>
        SendAsync(HttpMethod.Get, "/api/file-keys/" + Uri.EscapeDataString(fileId), null, authenticator);

    public Task<HttpResponseMessage> SaveFileKeys(IRequestAuthenticator authenticator, AesRemoteGuestListDto guestList) =>
        SendAsync(HttpMethod.Post, "/api/file-keys", JsonContent.Create(guestList), authenticator);

    public Task<HttpResponseMessage> SendCSR(string csrPem, Guid? requestId) =>
        SendAsync(HttpMethod.Post, "/api/certificates/requests", JsonContent.Create(new { csr = csrPem, requestId }), null);

    public Task<HttpResponseMessage> SendCertificate(IRequestAuthenticator authenticator, string certificate, Contact contact) =>
        SendAsync(HttpMethod.Post, "/api/users/me", JsonContent.Create(new { certificate, contact }), authenticator);

    public Task<HttpResponseMessage> GetUserGroups(IRequestAuthenticator authenticator) =>
        SendAsync(HttpMethod.Get, "/api/groups", null, authenticator);

    public Task<HttpResponseMessage> GetGroupKey(IRequestAuthenticator authenticator, string groupName) =>
        SendAsync(HttpMethod.Get, "/api/groups/" + Uri.EscapeDataString(groupName) + "/key", null, authenticator);

    public Task<HttpResponseMessage> SaveKeyPostAsync(string email, string backupJson, IRequestAuthenticator authenticator) =>
        SendAsync(HttpMethod.Post, "/api/backups/" + Uri.EscapeDataString(email), new StringContent(backupJson, System.Text.Encoding.UTF8, "application/json"), authenticator);

    public Task<HttpResponseMessage> SendRequestRecoverAccount(string email) =>
        SendAsync(HttpMethod.Post, "/api/backups/" + Uri.EscapeDataString(email) + "/recover", null, null);

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content, IRequestAuthenticator authenticator)
    {
        string baseUrl = await AdaptProvidedServerUrl();
        if (baseUrl == null)
            throw new InvalidOperationException("No server address: set " + ServerUrlSetting + ".");
        var request = new HttpRequestMessage(method, baseUrl + path) { Content = content };
        if (authenticator != null && authenticator.CanAuthenticate())
            authenticator.Authenticate(request);
        return await _httpClient.SendAsync(request);
    }
}
