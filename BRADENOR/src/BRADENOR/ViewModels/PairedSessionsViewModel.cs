/*
 * Mirrors the policy engine's paired sessions and pinned platforms into two observable lists for
 * binding, and exposes commands that end a session, forget a platform, or open a platform's
 * sign-in page. The lists are filled once at construction and rebuilt whenever the engine raises
 * Changed. Each rebuild is posted to the UI thread, so the bound collections are only changed
 * there.
 */
using App.Configuration;
using Avalonia.Threading;
using BRADENOR.Services.Interco;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Reactive;
using AuthCallback;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the controls to end a paired session, forget a pinned platform, and sign back in
    /// on one. Both lists are re-read on each notification.
    /// </summary>
    public class PairedSessionsViewModel : ViewModelBase, IPairedSessionsViewModel
    {
        private readonly IPolicyEngine _pairing;

        public PairedSessionsViewModel(IPolicyEngine pairing)
        {
            _pairing = pairing;

            // End and Forget hand back the engine's task, so each command counts as executing
            // until that task completes.
            End = ReactiveCommand.CreateFromTask<PairedSession>(pairing.End);
            Forget = ReactiveCommand.CreateFromTask<string>(pairing.Forget);
            SignIn = ReactiveCommand.Create<string>(OpenSignIn);

            pairing.Changed += OnChanged;

            Refresh();
        }

        public ObservableCollection<PairedSession> Sessions { get; } = new();

        public bool HasSessions => Sessions.Count > 0;

        public ObservableCollection<string> PinnedPlatforms { get; } = new();

        public bool HasPinnedPlatforms => PinnedPlatforms.Count > 0;

        public ReactiveCommand<PairedSession, Unit> End { get; }

        public ReactiveCommand<string, Unit> Forget { get; }

        public ReactiveCommand<string, Unit> SignIn { get; }

        /// <summary>
        /// Opens the platform's sign-in page in the browser.
        /// </summary>
        private static void OpenSignIn(string platform)
        {
            new BrowserLauncher().OpenBrowserOnUrl(PairingLink.SignInUrl(platform), null);
        }

        private void OnChanged()
        {
            Dispatcher.UIThread.Post(Refresh);
        }

        private void Refresh()
        {
            // Each list is cleared and refilled whole rather than diffed, so every refresh
            // replaces all items.
            Sessions.Clear();

            foreach (PairedSession session in _pairing.Sessions())
            {
                Sessions.Add(session);
            }

            PinnedPlatforms.Clear();

            foreach (string platform in _pairing.PinnedPlatforms())
            {
                PinnedPlatforms.Add(platform);
            }

            // These flags are computed from the counts and have no setters, so they are announced
            // by hand once both lists are rebuilt.
            this.RaisePropertyChanged(nameof(HasSessions));
            this.RaisePropertyChanged(nameof(HasPinnedPlatforms));
        }
    }
}
