/*
 * Supplies NetSparkle with appcast text fetched over HTTP, using one HttpClient shared across
 * calls. The sync and async paths both build the same GET request through CreateRequest, which
 * lets the injected authenticator sign it when able. Both fail on a non-success status and pass
 * the body through Normalize before returning it.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using NetSparkleUpdater.Interfaces;
using SELSAVIA.Requestor.Requestor;
using App.Localization2;

namespace App.Configuration;

/// <summary>
/// Implements IAppCastDataDownloader for NetSparkle.
/// </summary>
public class AppCastDownloader : IAppCastDataDownloader
{
    readonly IRequestAuthenticator _authenticator;
    readonly HttpClient _client = new();

    public AppCastDownloader(IRequestAuthenticator authenticator)
    {
        _authenticator = authenticator;
    }

    public string DownloadAndGetAppCastData(string url)
    {
        using var response = _client.Send(CreateRequest(url));
        response.EnsureSuccessStatusCode();
        using var stream = response.Content.ReadAsStream();
        // Decodes as UTF-8, matching what GetAppCastEncoding reports.
        using var reader = new StreamReader(stream, Encoding.UTF8);
        var content = reader.ReadToEnd();
        return Normalize(content);
    }

    public async Task<string> DownloadAndGetAppCastDataAsync(string url)
    {
        var response = await _client.SendAsync(CreateRequest(url));
        response.EnsureSuccessStatusCode();
        var content = await response.Content.ReadAsStringAsync();
        return Normalize(content);
    }

    private HttpRequestMessage CreateRequest(string url)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        // The null check lets the downloader run without an authenticator; when CanAuthenticate
        // returns false the request goes out unsigned.
        if (_authenticator != null && _authenticator.CanAuthenticate())
            _authenticator.Authenticate(request);
        return request;
    }

    private static string Normalize(string content)
    {
        // Unwrap a JSON-encoded string
        if (!content.StartsWith(StringTable.Bn())) return content;
        // Content not starting with the StringTable.Bn() marker is returned unchanged; otherwise
        // the whole body is parsed as one JSON string literal, so its escape sequences are
        // decoded.
        return JsonSerializer.Deserialize<string>(content);
    }

    public Encoding GetAppCastEncoding() => Encoding.UTF8;

    /// <summary>
    /// The appcast location comes from StringTable.BO().
    /// </summary>
    public string GetAppCastUrl() => StringTable.BO();
}
