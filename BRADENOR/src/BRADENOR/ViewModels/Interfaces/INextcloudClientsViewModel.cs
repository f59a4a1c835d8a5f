/*
 * Exposes the gateway view state: its address, availability with an explanatory message, the
 * granted clients as an observable collection with a presence flag, and a Disconnect command.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using SELSAVIA.NextcloudGateway;
using ReactiveUI;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface INextcloudClientsViewModel
    {
        string Address { get; }

        bool IsAvailable { get; }

        /// <summary>Message à afficher quand le gateway est arrêté.</summary>
        string UnavailableMessage { get; }

        ObservableCollection<GatewayGrant> Clients { get; }

        bool HasClients { get; }

        /// <summary>
        /// Each Disconnect invocation takes a string argument and yields Unit.
        /// </summary>
        ReactiveCommand<string, Unit> Disconnect { get; }
    }
}
