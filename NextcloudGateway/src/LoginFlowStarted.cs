using System.Text.Json.Serialization;

namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// index.php/login/v2: what Nextcloud answers when a client asks for
/// an account.
/// </summary>
internal sealed record LoginFlowStarted(
    [property: JsonPropertyName("poll")] LoginFlowPoll Poll,
    [property: JsonPropertyName("login")] string? Login);

/// <summary>The poll coordinates of a login flow.</summary>
internal sealed record LoginFlowPoll(
    [property: JsonPropertyName("token")] string? Token,
    [property: JsonPropertyName("endpoint")] string? Endpoint);

/// <summary>
/// What login/v2/poll delivers once the user has granted access.
/// </summary>
internal sealed record LoginFlowGranted(
    [property: JsonPropertyName("server")] string? Server,
    [property: JsonPropertyName("loginName")] string? LoginName,
    [property: JsonPropertyName("appPassword")] string? AppPassword);
