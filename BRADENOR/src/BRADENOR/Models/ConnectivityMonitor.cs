using System.Net.NetworkInformation;
using App.Providers;
using Core;

namespace BRADENOR.Models;

/// <summary>
/// Tells whether the machine has a network. Once started it publishes an ItemHolder on each change:
/// Full when the network is back, Incremental when it is gone.
/// </summary>
public class ConnectivityMonitor
{
    private readonly IMessageBus _messageBus;
    private bool _started;

    public ConnectivityMonitor(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

    public void EnsureStarted()
    {
        if (_started)
            return;
        _started = true;
        NetworkChange.NetworkAvailabilityChanged += (_, e) =>
            _messageBus.Publish(new ItemHolder(e.IsAvailable ? SyncMode.Full : SyncMode.Incremental));
    }
}
