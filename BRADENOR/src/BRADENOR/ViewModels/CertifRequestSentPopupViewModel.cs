using System.Reactive;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Tells that the account's certification request went out: verified once the certificate
    /// came back and was accepted, pending otherwise.
    /// </summary>
    public class CertifRequestSentPopupViewModel : RoutableViewModelBase
    {
        private bool _isVerified;
        private string _certifRequestDetail;

        public CertifRequestSentPopupViewModel()
        {
            CloseCertifRequestSentPopupCommand = ReactiveCommand.Create(Close);
        }

        public bool IsVerified
        {
            get => _isVerified;
            set
            {
                this.RaiseAndSetIfChanged(ref _isVerified, value);
                this.RaisePropertyChanged(nameof(IsCertifRequestSent));
                this.RaisePropertyChanged(nameof(IsCertifRequestPending));
            }
        }

        public bool IsCertifRequestSent => IsVerified;

        public bool IsCertifRequestPending => !IsVerified;

        public string CertifRequestDetail
        {
            get => _certifRequestDetail;
            set => this.RaiseAndSetIfChanged(ref _certifRequestDetail, value);
        }

        /// <summary>
        /// Runs after the popup is gone, so it may show the next screen.
        /// </summary>
        public Action OnClose { get; set; }

        public ReactiveCommand<Unit, Unit> CloseCertifRequestSentPopupCommand { get; }

        private void Close()
        {
            SELSAVIAScreen.Clear();
            OnClose?.Invoke();
        }
    }
}
