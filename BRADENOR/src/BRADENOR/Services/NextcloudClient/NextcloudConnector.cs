using BRADENOR.Services.Nuage;
using Microsoft.Extensions.Logging;

namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// The program's hold on the Nextcloud gateway: creates and starts it on the configured port, lists
/// and disconnects its clients, tells when they change, and stops it when disposed.
/// </summary>
public sealed class NextcloudConnector : IAsyncDisposable
{
    private readonly NextcloudGateway _gateway;
    private readonly IGatewayGrantStore _grants;
    private readonly ILogger _logger;
    private Action? _changed;

    public NextcloudConnector(NuageGatewaySettings settings, IClientApproval approval, INuageRelay relay, IProtectedContent content,
        IGatewayGrantStore grants, ILogger<NextcloudGateway> logger)
    {
        _grants = grants;
        _logger = logger;
        _gateway = new NextcloudGateway(new GatewayOptions { Port = settings.Port }, approval, relay, content,
            new NotifyingStore(grants, Notify), logger);
        Started = StartAsync();
    }

    /// <summary>Completes once the gateway listens, or has failed to.</summary>
    public Task Started { get; }

    /// <summary>Null until the gateway listens.</summary>
    public Uri? Address => _gateway.Address;

    public IReadOnlyList<GatewayGrant> Clients() => _grants.Load();

    /// <summary>Revokes every client of the account.</summary>
    public void Disconnect(string accountId)
    {
        _gateway.Revoke(accountId);
    }

    public void Changed(Action handler) => _changed += handler;

    public async ValueTask DisposeAsync()
    {
        await Started;
        await _gateway.StopAsync(CancellationToken.None);
        await _gateway.DisposeAsync();
    }

    private async Task StartAsync()
    {
        try
        {
            await _gateway.StartAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            // The address stays unset, so the settings page shows the gateway as unavailable.
            _logger.LogError(ex, "Nextcloud gateway not started");
        }
        Notify();
    }

    private void Notify() => _changed?.Invoke();

    /// <summary>Tells of each change to the grants, issued or revoked.</summary>
    private sealed class NotifyingStore(IGatewayGrantStore store, Action saved) : IGatewayGrantStore
    {
        public IReadOnlyList<GatewayGrant> Load() => store.Load();

        public void Save(IReadOnlyList<GatewayGrant> grants)
        {
            store.Save(grants);
            saved();
        }
    }
}
