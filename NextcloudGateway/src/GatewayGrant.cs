namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// The kinds of request the gateway tells apart.
/// </summary>
internal enum GatewayRoute {
    Root,
    Status,
    LoginFlowStart,
    LoginFlowPage,
    LoginFlowPoll,
    FileList,
    FileRead,
    FileWrite,
    Upload,
    Relay,
}

/// <summary>
/// Whether a login flow page still awaits approval or has expired.
/// </summary>
internal enum LoginFlowPageState {
    Awaiting,
    Expired,
}

/// <summary>
///     Storage of the gateway's grants.
/// </summary>
public interface IGatewayGrantStore {
    IReadOnlyList<GatewayGrant> Load ();
    void Save (IReadOnlyList<GatewayGrant> grants);
}

/// <summary>
///     Relays a request of a client account to the Nuage service.
/// </summary>
public interface INuageRelay {
    /// <summary>
    /// The answer is returned to the caller, which decides how to relay it to the client.
    /// </summary>
    Task<HttpResponseMessage> SendAsync (string accountId, HttpRequestMessage request,
                                         CancellationToken cancellationToken);
}

/// <summary>
///     The encryption and decryption of the content relayed for client accounts.
/// </summary>
public interface IProtectedContent {
    /// <summary>The content once it is decrypted.</summary>
    Task<Stream> DecryptAsync (Stream protectedContent, CancellationToken cancellationToken);

    /// <summary>Encrypt the content of an upload on behalf of the <paramref name="provider"/> into <paramref name="output"/>.</summary>
    Task<bool> EncryptAsync (string accountId, string spaceId, string provider, Stream content, Stream output,
                             CancellationToken cancellationToken);

    /// <summary>Notes a refusal of the leg for the account's space.</summary>
    Task RefusedAsync (string accountId, string spaceId);
}

/// <summary>
/// The approval of a client taking part in a login flow, with the texts its pages show.
/// </summary>
public interface IClientApproval {
    /// <summary>
    ///     Awaits the approval of the named client.
    /// </summary>
    Task<GatewayAccount?> ApproveAsync (string clientName, CancellationToken cancellationToken);
    /// <summary>
    /// Shown on a login flow page while the flow is awaiting approval.
    /// </summary>
    string                AwaitingApprovalText { get; }
    string                ExpiredFlowText      { get; }
}
