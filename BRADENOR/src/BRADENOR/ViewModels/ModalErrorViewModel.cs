/*
 * Holds an error text for a modal view to bind to, announcing each change; closing only clears the
 * shared screen.
 */
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    public class ModalErrorViewModel : RoutableViewModelBase
    {
        private string? _modalAlertError;

        public void CloseModalError()
        {
            SELSAVIAScreen.Clear();
        }

        public string? ModalAlertError
        {
            get => _modalAlertError;

            set => this.RaiseAndSetIfChanged(ref _modalAlertError, value);
        }
    }
}
