/*
 * Exposes paired sessions and pinned platforms as observable collections, each with an emptiness
 * flag and its own commands.
 */
using System.Collections.ObjectModel;
using BRADENOR.Services.Interco;
using ReactiveUI;
using System.Reactive;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface IPairedSessionsViewModel
    {
        ObservableCollection<PairedSession> Sessions { get; }
        bool HasSessions { get; }
        /// <summary>
        /// End takes the PairedSession itself, while Forget and SignIn below take a string,
        /// matching the string items in PinnedPlatforms.
        /// </summary>
        ReactiveCommand<PairedSession, Unit> End { get; }

        ObservableCollection<string> PinnedPlatforms { get; }
        bool HasPinnedPlatforms { get; }
        ReactiveCommand<string, Unit> Forget { get; }
        ReactiveCommand<string, Unit> SignIn { get; }

    }
}
