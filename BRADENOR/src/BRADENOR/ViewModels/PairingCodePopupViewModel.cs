/*
 * Runs one pairing attempt behind a popup: StartAsync asks the policy engine to open a pairing,
 * shows the returned code and opens its URL in the browser, and the user then ends it with Confirm
 * or Cancel. The pending record is kept between these calls and set to null before it is used, so
 * Confirm and Cancel never both pass the same record on. A Cancel that arrives while OpenAsync is
 * still running is remembered in a flag, and the record OpenAsync returns is cancelled at once.
 * Failures clear the screen and publish a localized message on the message bus.
 */
using App.Configuration;
using App.Providers;
using Core;
using BRADENOR.Services.Interco;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System.Threading.Tasks;
using AuthCallback;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the popup that pairs SELSAVIA with a trusted platform.
    /// </summary>
    public class PairingCodePopupViewModel : RoutableViewModelBase
    {
        private readonly IPolicyEngine _pairing;
        private readonly IMessageBus _events;
        private readonly ILogger<PairingCodePopupViewModel> _logger;

        private PairingRecord? _pending;
        private bool _cancelled;
        /// <summary>
        /// Starts true so the popup shows the waiting state until a code arrives; IsCodeShown is
        /// its negation and is re-announced with each change.
        /// </summary>
        private bool _isWaiting = true;
        private string? _code;
        private string? _message;

        public PairingCodePopupViewModel(
            IPolicyEngine pairing,
            IMessageBus events,
            ILogger<PairingCodePopupViewModel> logger)
        {
            _pairing = pairing;
            _events = events;
            _logger = logger;
        }

        public bool IsWaiting
        {
            get => _isWaiting;

            private set
            {
                this.RaiseAndSetIfChanged(ref _isWaiting, value);
                this.RaisePropertyChanged(nameof(IsCodeShown));
            }
        }

        public bool IsCodeShown => !_isWaiting;

        public string? Code
        {
            get => _code;

            private set => this.RaiseAndSetIfChanged(ref _code, value);
        }

        public string? Message
        {
            get => _message;

            private set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        public async Task StartAsync(PairingLink link)
        {
            Message = string.Format(LocalizedStrings.PairingWaitingMessage(), link.Platform);

            PairingRecord pending;
            try
            {
                pending = await _pairing.OpenAsync(link);
            }
            catch (PairingException e)
            {
                FailUnlessCancelled(e.Failure());
                return;
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Pairing failed");

                FailUnlessCancelled(PairingFailure.Unexpected);
                return;
            }

            // Cancel ran during the await and had no record to give back, so the fresh record is
            // returned to the engine instead of being shown.
            if (_cancelled)
            {
                await _pairing.CancelAsync(pending);
                return;
            }

            _pending = pending;
            Code = pending.Code;
            Message = string.Format(LocalizedStrings.PairingBrowserMessage(), link.Platform);
            // Set last, so the code and message are already in place when the view switches from
            // waiting to showing the code.
            IsWaiting = false;

            try
            {
                new BrowserLauncher().OpenBrowserOnUrl(pending.Url, null);
            }
            catch (System.Exception e)
            {
                // The code is on the screen, so the user can still reach the sign-in page
                // by another means.
                _logger.LogError(e, "Browser not opened for the pairing");
            }
        }

        public async Task Confirm()
        {
            // Taken and cleared before the screen is cleared and before the await, so a second
            // Confirm or a later Cancel finds null and does not pass the record on again.
            PairingRecord? pending = _pending;
            _pending = null;

            SELSAVIAScreen.Clear();

            if (pending is null)
            {
                return;
            }

            try
            {
                await _pairing.Confirm(pending);
            }
            catch (PairingException e)
            {
                // Only PairingException is turned into a message here; any other exception from
                // Confirm reaches the caller.
                Fail(e.Failure());
            }
        }

        public async Task Cancel()
        {
            PairingRecord? pending = _pending;
            _pending = null;
            _cancelled = true;

            SELSAVIAScreen.Clear();

            if (pending is not null)
            {
                await _pairing.CancelAsync(pending);
            }
        }

        /// <summary>
        /// A failure after the user cancelled is only logged: the popup is already gone.
        /// </summary>
        private void FailUnlessCancelled(PairingFailure failure)
        {
            if (_cancelled)
            {
                _logger.LogInformation("Pairing failed after it was cancelled: {Failure}", failure);

                return;
            }

            Fail(failure);
        }

        private void Fail(PairingFailure failure)
        {
            SELSAVIAScreen.Clear();

            _events.Publish(new LocalizedText(FailureMapper.Message(failure)));
        }
    }
}
