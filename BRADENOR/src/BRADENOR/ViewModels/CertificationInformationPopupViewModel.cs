using App.Providers;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Explains the account's certification and lets the user ask for it, as the account screen's
    /// verify button does for an account that has no certificate yet.
    /// </summary>
    public class CertificationInformationPopupViewModel : RoutableViewModelBase
    {
        private readonly CsrService _csrService;

        public CertificationInformationPopupViewModel(CsrService csrService)
        {
            _csrService = csrService;
        }

        public void Certify()
        {
            SELSAVIAScreen.Clear();
            // On a background thread, as the account screen does, so the UI thread is not held.
            _ = Task.Run(() => _csrService.VerifyAccountOwner(null));
        }

        public void Close()
        {
            SELSAVIAScreen.Clear();
        }
    }
}
