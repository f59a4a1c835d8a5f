using System.Net.Http.Headers;
using System.Text;
using SELSAVIA.NextcloudGateway;

namespace BRADENOR.Services.Nuage;

/// <summary>
/// Relays a client account's request to the account's Nuage storage: the request's path is put
/// after the storage address, and the account's credentials are added.
/// </summary>
public sealed class NuageRelay : INuageRelay
{
    private readonly NuageGatewaySettings _settings;
    private readonly HttpClient _client = new(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    public NuageRelay(NuageGatewaySettings settings)
    {
        _settings = settings;
    }

    public Task<HttpResponseMessage> SendAsync(string accountId, HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        request.RequestUri = new Uri(_settings.StorageUrl.TrimEnd('/') + request.RequestUri!.OriginalString);
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(
            Encoding.UTF8.GetBytes(_settings.StorageLogin + ":" + _settings.StoragePassword)));
        // The answer is handed back as soon as its headers are in, so its body streams to the client.
        return _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
    }
}
