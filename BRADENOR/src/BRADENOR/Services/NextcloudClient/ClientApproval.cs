namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// The desktop's approval of a Nextcloud client. Each request is handed, as a ClientApproval of its
/// own, to the screen that asks the person; the screen answers through <see cref="Decision"/> with
/// the chosen account, or null for a refusal.
/// </summary>
public sealed class ClientApproval : IClientApproval
{
    private readonly Func<IReadOnlyList<GatewayAccount>> _accounts;
    private readonly Action<ClientApproval> _ask;
    private readonly string _applicant;

    /// <param name="accounts">The accounts a client may be allowed to act for.</param>
    /// <param name="ask">Shows a request to the person, for instance in the approval popup.</param>
    public ClientApproval(Func<IReadOnlyList<GatewayAccount>> accounts, Action<ClientApproval> ask)
        : this(accounts, ask, string.Empty)
    {
    }

    private ClientApproval(Func<IReadOnlyList<GatewayAccount>> accounts, Action<ClientApproval> ask, string applicant)
    {
        _accounts = accounts;
        _ask = ask;
        _applicant = applicant;
    }

    public TaskCompletionSource<GatewayAccount?> Decision { get; } =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    public string AwaitingApprovalText { get; init; } = "Allow this client in the desktop application to finish signing in.";

    public string ExpiredFlowText { get; init; } = "This sign-in link has expired. Start again from the client.";

    public IReadOnlyList<GatewayAccount> Accounts() => _accounts();

    /// <summary>The name of the client asking for access.</summary>
    public string Applicant() => _applicant;

    public async Task<GatewayAccount?> ApproveAsync(string clientName, CancellationToken cancellationToken)
    {
        ClientApproval request = new(_accounts, _ask, clientName);
        _ask(request);
        return await request.Decision.Task.WaitAsync(cancellationToken);
    }
}
