/*
 * Exposes settings view visibility and the download path, with a method to change it.
 */
using ReactiveUI;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface ISettingsViewModel
    {
        bool IsSettingsViewVisible { get; set; }
        string DownloadPath {  get; }

        void ChangeDownloadPath();
    }
}
