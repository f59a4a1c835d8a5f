using System.Text.Json.Serialization;

namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// server/status.php: the public status of a Nextcloud.
/// </summary>
internal sealed record NextcloudStatus(
    [property: JsonPropertyName("installed")] bool Installed,
    [property: JsonPropertyName("maintenance")] bool Maintenance,
    [property: JsonPropertyName("needsDbUpgrade")] bool NeedsDbUpgrade,
    [property: JsonPropertyName("version")] string? Version,
    [property: JsonPropertyName("versionstring")] string? VersionString,
    [property: JsonPropertyName("edition")] string? Edition,
    [property: JsonPropertyName("productname")] string? ProductName,
    [property: JsonPropertyName("extendedSupport")] bool ExtendedSupport);
