using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Drive;
using Microsoft.Extensions.Logging;

namespace App.Drives
{
    /// <summary>
    /// The local-folder drive: its token is the folder the user picks in the main window's folder
    /// dialog; an empty token means the user cancelled.
    /// </summary>
    public class LocalDriveClient : DriveClientBase
    {
        public LocalDriveClient(ILogger<DriveClientBase> logger) : base(logger)
        {
        }

        public override Task<string> GetAccessTokenAsync() => Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (window == null)
                return string.Empty;
            var folders = await window.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions());
            return folders.Count == 0 ? string.Empty : folders[0].TryGetLocalPath() ?? string.Empty;
        });

        protected override string GetTempDirectory() => Path.GetTempPath();
    }
}
