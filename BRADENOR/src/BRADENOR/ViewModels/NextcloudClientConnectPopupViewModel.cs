using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The screen shown when the user asks for the connection details, to enter them on a
    /// Nextcloud client.
    /// </summary>
    public class NextcloudClientConnectPopupViewModel : RoutableViewModelBase
    {
        private bool _isCopied;

        /// <summary>
        /// The details shown come from the shared clients view-model rather than a copy held here.
        /// </summary>
        public NextcloudClientConnectPopupViewModel(INextcloudClientsViewModel gateway)
        {
            Gateway = gateway;
        }

        public INextcloudClientsViewModel Gateway { get; }

        /// <summary>
        /// Whether the details have been copied to the clipboard, to show that they were.
        /// </summary>
        public bool IsCopied
        {
            get => _isCopied;

            set => this.RaiseAndSetIfChanged(ref _isCopied, value);
        }

        /// <summary>
        /// Closes the screen.
        /// </summary>
        public void Close()
        {
            SELSAVIAScreen.Clear();
        }
    }
}
