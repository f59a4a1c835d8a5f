using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using App.Configuration;
using App.Localization2;
using Microsoft.Extensions.Logging;

namespace App.Drives;

public class DiscoveryClient : ClientBase
{
  private const string WellKnownPath = "/.well-known/lockystar";
  /// <summary>
  /// Accepted settings need version 1, a broker with a non-blank Yv and a positive YW, a non-blank
  /// topic root, and an Api that passes IsAllowedApi.
  /// </summary>
  private static bool IsValid(Settings2 discovery, string authority) => discovery != null && discovery.Version == 1 && discovery.Broker != null && !string.IsNullOrWhiteSpace(discovery.Broker.Host) && discovery.Broker.Port > 0 && !string.IsNullOrWhiteSpace(discovery.TopicRoot) && DiscoveryClient.IsAllowedApi(discovery.Api, authority);
  private static bool IsAllowedApi(string api, string authority)
  {
    // A missing Api is allowed; only a given one is checked.
    if (api == null)
      return true;
    Uri result;
    // A given Api must be absolute https on the same authority as the lookup, compared without
    // case, so settings cannot point the client at another host.
    return Uri.TryCreate(api, UriKind.Absolute, out result) && result.Scheme == Uri.UriSchemeHttps && string.Equals(result.Authority, authority, StringComparison.OrdinalIgnoreCase);
  }
  private readonly HttpClient httpClient;
  private readonly ILogger<DiscoveryClient> logger;
  private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(15.0);

  public DiscoveryClient(HttpClient httpClient, ILogger<DiscoveryClient> logger)
  {
    this.httpClient = httpClient;
    this.logger = logger;
  }

  /// <summary>
  /// Returns null on transport failure, timeout, bad JSON or invalid settings, each logged; callers
  /// must handle null rather than catch.
  /// </summary>
  public async Task<Settings2> GetDiscoveryAsync(string authority)
  {
    Uri requestUri = new Uri(PairingLink.A(authority) + StringTable.lT());
    Settings2 result;
    try
    {
      // The 15-second token limits this one request on top of the client's own timeout; expiry
      // surfaces as TaskCanceledException.
      using (CancellationTokenSource cts = new CancellationTokenSource(DiscoveryClient.RequestTimeout))
        result = await this.httpClient.GetFromJsonAsync<Settings2>(requestUri, cts.Token);
    }
    catch (HttpRequestException ex)
    {
      this.logger.LogWarning((Exception) ex, StringTable.lt(), (object) requestUri);
      return (Settings2) null;
    }
    catch (TaskCanceledException ex)
    {
      this.logger.LogWarning((Exception) ex, StringTable.lU(), (object) requestUri);
      return (Settings2) null;
    }
    catch (System.Text.Json.JsonException ex)
    {
      this.logger.LogWarning((Exception) ex, StringTable.lu(), (object) requestUri);
      return (Settings2) null;
    }
    if (!DiscoveryClient.IsValid(result, authority))
    {
      this.logger.LogWarning(StringTable.lV(), (object) requestUri);
      return (Settings2) null;
    }
    return result;
  }
}
