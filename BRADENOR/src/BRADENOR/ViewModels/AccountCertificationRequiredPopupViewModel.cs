using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Tells that an action needs a certified account; from here the user can learn how to certify
    /// it.
    /// </summary>
    public class AccountCertificationRequiredPopupViewModel : RoutableViewModelBase
    {
        private string _message;

        public string Message
        {
            get => _message;
            set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        public void ShowCertificationInformation()
        {
            SELSAVIAScreen.Navigate<CertificationInformationPopupViewModel>();
        }

        public void Close()
        {
            SELSAVIAScreen.Clear();
        }
    }
}
