namespace SELSAVIA.NextcloudGateway
{
    /// <summary>
    /// An application-password grant: the hash of the password handed to one client application for
    /// one host account. Nothing but the hash is stored.
    /// </summary>
    public sealed record GatewayGrant(
        string AccountId,
        string LoginName,
        string PasswordHash,
        string ClientName,
        DateTimeOffset IssuedAt);


    /// <summary>The host account a Nextcloud request is acting on behalf of.</summary>
    public sealed record GatewayAccount(string Id, string LoginName);
}
