using App.Configuration;
using App.Providers;
using Avalonia.Threading;
using SELSAVIA.NextcloudGateway;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Reactive;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the controls showing and disconnecting the Nextcloud clients connected to the
    /// gateway. The clients are re-read on each notification.
    /// </summary>
    public class NextcloudClientsViewModel : ViewModelBase, INextcloudClientsViewModel
    {
        private readonly NextcloudConnector _gateway;

        public NextcloudClientsViewModel(NextcloudConnector gateway)
        {
            _gateway = gateway;

            // The command takes the client identifier and hands it straight to the gateway.
            Disconnect = ReactiveCommand.Create<string>(gateway.Disconnect);

            // Subscribed before the first read, so a change between the two still triggers a
            // refresh.
            gateway.Changed(OnChanged);

            Refresh();
        }

        /// <summary>
        /// The address the clients reach it at, set once the listener has started.
        /// </summary>
        public string? Address => _gateway.Address
            ?.ToString().TrimEnd('/');

        public bool IsAvailable => _gateway.Address is not null;

        /// <summary>
        /// The reason shown in place of the list while there is no address to hand out.
        /// </summary>
        public string UnavailableMessage => string.Format(
            LocalizedStrings.NextcloudGatewayUnavailable(),
            27380);

        public ObservableCollection<GatewayGrant> Clients { get; } = new();

        public bool HasClients => Clients.Count > 0;

        public ReactiveCommand<string, Unit> Disconnect { get; }

        private void OnChanged()
        {
            // Notifications may arrive off the UI thread, and the bound collection may only change
            // on it.
            Dispatcher.UIThread.Post(Refresh);
        }

        private void Refresh()
        {
            // The list is rebuilt in full rather than diffed, so every change redraws all rows.
            Clients.Clear();

            foreach (GatewayGrant grant in _gateway.Clients())
            {
                Clients.Add(grant);
            }

            // The computed properties carry no change notice of their own and are raised after
            // each rebuild.
            this.RaisePropertyChanged(nameof(Address));
            this.RaisePropertyChanged(nameof(IsAvailable));
            this.RaisePropertyChanged(nameof(HasClients));
        }
    }
}
