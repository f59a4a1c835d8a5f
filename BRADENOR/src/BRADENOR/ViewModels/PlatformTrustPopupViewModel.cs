using App.Configuration;
using ReactiveUI;
using System;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the popup that asks the user whether to pair SELSAVIA with a trusted platform, after a
    /// link has been taken and before anything is asked of it.
    /// </summary>
    public class PlatformTrustPopupViewModel : RoutableViewModelBase
    {
        private PairingLink? _link;
        private string? _message;

        public Action<PairingLink>? OnTrusted { get; set; }

        public PairingLink? Link
        {
            get => _link;

            set
            {
                // Message follows the link, so setting a null link also clears the text.
                this.RaiseAndSetIfChanged(ref _link, value);

                Message = value is null
                    ? null
                    : string.Format(LocalizedStrings.PlatformTrustMessage(), value.Platform);
            }
        }

        public string? Message
        {
            get => _message;

            private set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        public void Trust()
        {
            // Read before clearing the screen, so the link is still in hand when the callback
            // runs.
            PairingLink? link = Link;

            SELSAVIAScreen.Clear();

            if (link is null)
            {
                return;
            }

            // OnTrusted runs only with a link and after the popup is gone, so it may show the next
            // screen.
            OnTrusted?.Invoke(link);
        }

        public void Cancel()
        {
            SELSAVIAScreen.Clear();
        }
    }
}
