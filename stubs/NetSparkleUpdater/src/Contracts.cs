// Stand-in for the unavailable NetSparkleUpdater package: the contracts, enums and event types the
// update code (UpdateChecker, AppCastDownloader, UpdateFileDownloader, DiagnosticsConfiguration)
// names, only the members it uses.
using System.ComponentModel;
using System.Text;

namespace NetSparkleUpdater
{
    /// <summary>One update of the feed: its version, where it is downloaded and its signature.</summary>
    public class AppCastItem
    {
        public string Version { get; set; }
        public string DownloadLink { get; set; }
        public string DownloadSignature { get; set; }
    }

    public delegate void DownloadFromPathToPathEvent(object sender, string from, string to);

    public delegate void DownloadProgressEvent(object sender, ProgressChangedEventArgs args);

    public delegate void UpdateDetected(object sender, Events.UpdateDetectedEventArgs e);

    /// <summary>An update was downloaded to path.</summary>
    public delegate void DownloadedEvent(object sender, string path);
}

namespace NetSparkleUpdater.Events
{
    public class UpdateDetectedEventArgs : EventArgs
    {
        public AppCastItem LatestVersion { get; set; }
    }
}

namespace NetSparkleUpdater.Enums
{
    /// <summary>When update signatures are checked.</summary>
    public enum SecurityMode
    {
        /// <summary>Checked when a public key is known; then a missing or wrong signature refuses the update.</summary>
        UseIfPossible,
        /// <summary>Always checked; without a key every update is refused.</summary>
        Strict,
        /// <summary>Never checked.</summary>
        Unsafe
    }

    public enum UserInteractionMode
    {
        NotSilent,
        DownloadNoInstall,
        DownloadAndInstall
    }
}

namespace NetSparkleUpdater.Interfaces
{
    public interface IAppCastDataDownloader
    {
        string DownloadAndGetAppCastData(string url);
        Task<string> DownloadAndGetAppCastDataAsync(string url);
        Encoding GetAppCastEncoding();
    }

    public interface IUpdateDownloader : IDisposable
    {
        bool IsDownloading { get; }
        Task DownloadFile(Uri uri, string downloadFilePath);
        void CancelDownload();
        Task<string> RetrieveDestinationFileNameAsync(AppCastItem item);
        event DownloadFromPathToPathEvent DownloadStarted;
        event DownloadProgressEvent DownloadProgressChanged;
        event AsyncCompletedEventHandler DownloadFileCompleted;
    }

    public interface ISignatureVerifier
    {
        bool VerifySignature(string signature, byte[] data);
    }

    public interface IAssemblyAccessor
    {
        string AssemblyVersion { get; }
    }
}

namespace NetSparkleUpdater.AssemblyAccessors
{
    /// <summary>Reads the version of the assembly at the path (the entry assembly when null).</summary>
    public class AssemblyDiagnosticsAccessor : Interfaces.IAssemblyAccessor
    {
        public AssemblyDiagnosticsAccessor(string assemblyPath)
        {
            string path = assemblyPath ?? System.Reflection.Assembly.GetEntryAssembly()?.Location;
            AssemblyVersion = string.IsNullOrEmpty(path) ? null : System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion;
        }

        public string AssemblyVersion { get; }
    }
}

namespace NetSparkleUpdater.Configurations
{
    /// <summary>What the updater knows of the installed program: its version.</summary>
    public abstract class Configuration
    {
        protected Configuration(Interfaces.IAssemblyAccessor accessor)
        {
            InstalledVersion = accessor?.AssemblyVersion;
        }

        public string InstalledVersion { get; set; }

        public virtual void Reload()
        {
        }
    }
}
