/*
 * Holds a title and message for a success modal, announcing each change for binding; closing
 * clears the screen and then runs an optional callback set by the caller.
 */
using ReactiveUI;
using System;
using System.Resources;

namespace BRADENOR.ViewModels
{
    public class ModalSuccessViewModel : RoutableViewModelBase
    {
        private static readonly ResourceManager _rm = new ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(ModalSuccessViewModel).Assembly);

        private string _modalSuccessMessage;
        /// <summary>
        /// Defaults to the localized "FileSharedSuccess" resource, or an empty string when the
        /// lookup returns null.
        /// </summary>
        private string _modalSuccessTitle = _rm.GetString("FileSharedSuccess") ?? string.Empty;

        public string ModalSuccessTitle
        {
            get => _modalSuccessTitle;

            set => this.RaiseAndSetIfChanged(ref _modalSuccessTitle, value);
        }

        public string ModalSuccessMessage
        {
            get => _modalSuccessMessage;

            set => this.RaiseAndSetIfChanged(ref _modalSuccessMessage, value);
        }

        public Action? OnClose { get; set; }

        public void CloseModalSuccess()
        {
            SELSAVIAScreen.Clear();
            // Invoked only after Clear, so anything the callback shows comes after the clearing.
            OnClose?.Invoke();
        }
    }
}
