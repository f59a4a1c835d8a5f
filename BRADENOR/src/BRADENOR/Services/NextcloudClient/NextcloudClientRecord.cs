/*
 * Plain mutable data holder for one issued client login, with no behavior of its own.
 */
namespace BRADENOR.Services.NextcloudClient;

public sealed class NextcloudClientRecord
{
    /// <summary>
    /// String properties start empty rather than null.
    /// </summary>
    public string AccountId { get; set; } = string.Empty;

    public string LoginName { get; set; } = string.Empty;

    public string PasswordHash { get; set; } = string.Empty;

    public string ClientName { get; set; } = string.Empty;

    /// <summary>
    /// If never set, this stays DateTimeOffset.MinValue.
    /// </summary>
    public DateTimeOffset IssuedAt { get; set; }
}
