using App.Providers;
using Core;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The alert shown in a corner of the main window for a LocalizedText on the bus: its state
    /// (the text's category) picks the icon and title, its message is the text shown. Tapping an
    /// alert about the account's verification or the post-quantum keys starts what it tells of.
    /// </summary>
    public class AlertViewModel : RoutableViewModelBase
    {
        public const string ALERT_KEY_EXPIRE = "AccountNotVerified";
        public const string ALERT_KEM_EXPIRE = "KemMigration";

        private readonly IMessageBus _events;
        private LocalizedText _error;
        private string _alertState;
        private string _messageText;

        public AlertViewModel(IMessageBus events)
        {
            _events = events;
        }

        /// <summary>
        /// A text without a category is shown as an error.
        /// </summary>
        public LocalizedText Error
        {
            get => _error;
            set
            {
                _error = value;
                AlertState = value?.Category ?? "Error";
                MessageText = value?.Message;
            }
        }

        public string AlertState
        {
            get => _alertState;
            set => this.RaiseAndSetIfChanged(ref _alertState, value);
        }

        public string MessageText
        {
            get => _messageText;
            set => this.RaiseAndSetIfChanged(ref _messageText, value);
        }

        public void CancelAction()
        {
            SELSAVIAScreen.Clear();
        }

        public void ShowCertificationPopup()
        {
            SELSAVIAScreen.Navigate<CertificationInformationPopupViewModel>();
        }

        public void StartKemMigration()
        {
            SELSAVIAScreen.Clear();
            _events.Publish(new KemMigrationRequested());
        }
    }
}
