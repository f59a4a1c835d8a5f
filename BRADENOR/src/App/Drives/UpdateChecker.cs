/*
 * Runs the NetSparkle update loop on Windows once an account is unlocked, and relays its events on
 * the message bus. Each AccountUnlocked message calls StartUpdaterAsync, which builds the appcast
 * URL from the server base URL, starts a four-hourly check with Ed25519 signature checking and
 * marks the updater active. When a download finishes, the installer path and arguments are stored,
 * and InstallUpdate uses them later, so it does nothing before that. Dispose stops the updater if
 * one was created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using App.Alerts;
using App.Configuration;
using App.Localization2;
using App.Providers;
using Core;
using BRADENOR.Models;
using SELSAVIA.Requestor.Requestor;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.SignatureVerifiers;

namespace App.Drives;

/// <summary>
/// Auto-update service using NetSparkleUpdater.
/// </summary>
public class UpdateChecker : IDeviceRegistry, IDisposable
{
    /// <summary>
    /// Computed once per process. StartUpdaterAsync returns at once when this is false, so no
    /// updater is created off Windows.
    /// </summary>
    private static readonly bool onDeviceWindows =
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    /// <summary>
    /// Initializes the auto-updater.
    /// </summary>
    public UpdateChecker(
        CertificateLocator certificateLocator,
        IHttpRequestor requestor,
        IMessageBus messenger,
        IRequestAuthenticator authenticator,
        ILogger<UpdateChecker> logger)
    {
        _certificateLocator = certificateLocator;
        _requestor = requestor;
        _requestAuthenticator = authenticator;
        _logger = logger;
        _messenger = messenger;

        // The _isActive check in StartUpdaterAsync makes later unlocks a no-op once the loop is
        // running.
        messenger.Subscribe<AccountUnlocked>(OnUpdateRequested);
    }

    public async Task StartUpdaterAsync()
    {
        if (!onDeviceWindows || _isActive) return;
        try
        {
            var baseUrl = await _requestor.AdaptProvidedServerUrl();
            // An empty base URL makes the method log and return with _isActive still false, so a
            // later unlock tries again.
            if (string.IsNullOrEmpty(baseUrl))
            {
                _logger.LogWarning("Auto-update: URL serveur non configurée");
                return;
            }
            
            // Because of the platform check above, only the Windows branch is reached here.
            var appCastFile = OperatingSystem.IsWindows()
                ? GlobalResource.AppCastWindowsUrl
                : RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
                    ? GlobalResource.AppCastMacOsUrl
                    : GlobalResource.AppCastLinuxUrl;
            var appCastUrl = baseUrl + StringTable.AppCastSeparator() + appCastFile;

            // With no UI factory and DownloadNoInstall, the library only downloads, and
            // installation waits for InstallUpdate. Both downloaders get the request
            // authenticator, so appcast and file requests go through it.
            _sparkleUpdater = new SparkleUpdater(
                appCastUrl,
                new Ed25519Checker(
                    SecurityMode.UseIfPossible,
                    null,
                    GlobalResource.Ed25519PublicKey))
            {
                UIFactory = null,
                UserInteractionMode = UserInteractionMode.DownloadNoInstall,
                RelaunchAfterUpdate = false,
                CustomInstallerArguments = OperatingSystem.IsWindows() ? _ifccArgs : _linuxFlag,
                UpdateDownloader = new UpdateFileDownloader(_requestAuthenticator),
                AppCastDataDownloader = new AppCastDownloader(_requestAuthenticator),
                Configuration = new DiagnosticsConfiguration()
            };

            _sparkleUpdater.UpdateDetected += OnUpdateDetected;
            _sparkleUpdater.DownloadFinished += OnDownloadFinished;
            await _sparkleUpdater.StartLoop(doInitialCheck: true, checkFrequency: TimeSpan.FromHours(4));
            // This is set only after StartLoop returns without throwing. Any failure is logged and
            // leaves it false, so a later call retries.
            _isActive = true;

            _logger.LogInformation("Auto-update démarré");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Impossible de démarrer l'auto-update");
        }
    }

    /// <summary>
    /// Called when an update is available.
    /// </summary>
    internal void OnUpdateDetected(object sender, UpdateDetectedEventArgs e)
    {
        _logger.LogInformation("Mise à jour disponible : {LatestVersion}", e.LatestVersion?.Version);

        // Listeners learn of the update only through this message. The version number appears just
        // in the log.
        _messenger.Send<UpdateAvailable>(new UpdateAvailable());
    }

    /// <summary>
    /// Called when an update has been downloaded.
    /// </summary>
    internal void OnDownloadFinished(object sender, string installerPath)
    {
        _installerPath = installerPath;
        // The arguments are chosen by platform at download time and kept for InstallUpdate.
        _installerArgs = onDeviceWindows ? _ifccArgs : _linuxFlag;

        _logger.LogInformation("Mise à jour téléchargée : {Path}", installerPath);

        _messenger.Send<UpdateDownloaded>(new UpdateDownloaded());
    }


    /// <summary>
    /// Launches the installer of the downloaded update.
    /// </summary>
    public void InstallUpdate()
    {
        if (string.IsNullOrEmpty(_installerPath)) return;

        _logger.LogInformation("Installation de la mise à jour: {Path}", _installerPath);

        if (OperatingSystem.IsWindows())
        {
            var currentExe = Process.GetCurrentProcess().MainModule!.FileName!;
            var args = _installerArgs ?? _linuxFlag;

            // Writes a uniquely named batch file to the temp folder, with the GUID in N format (32
            // hex digits, no dashes). Its text joins string-table pieces with the installer path,
            // its arguments and the running executable's path, and cmd.exe then runs it without a
            // window.
            var batchPath = Path.Combine(Path.GetTempPath(), $"{GlobalResource.AppName}_{Guid.NewGuid():N}.bat");
            var batchContent = StringTable.BatchHeader() + StringTable.PathQuote() + _installerPath
                + StringTable.BatchArgumentsPrefix() + args
                + StringTable.BatchLineEnd() + StringTable.BatchRelaunchPrefix() + currentExe
                + StringTable.BatchRelaunchSuffix() + StringTable.BatchFooter();
            File.WriteAllText(batchPath, batchContent);

            var psi = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = StringTable.ShellArgumentsPrefix() + batchPath + StringTable.PathQuote(),
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Process.Start(psi);
        }
        else
        {
            // On other systems the installer is started directly with the stored arguments, or the
            // Linux flag if none were stored.
            var psi = new ProcessStartInfo
            {
                FileName = _installerPath,
                Arguments = _installerArgs ?? _linuxFlag,
                UseShellExecute = false
            };
            Process.Start(psi);
        }
    }

    /// <summary>
    /// Cleanup.
    /// </summary>
    public void Dispose()
    {
        _sparkleUpdater?.Dispose();
    }

    /// <summary>
    /// An async void handler so it can be given to Subscribe. StartUpdaterAsync logs its own
    /// failures, so this only awaits it.
    /// </summary>
    private async void OnUpdateRequested(AccountUnlocked message)
    {
        await StartUpdaterAsync();
    }

    #region Private fields

    private readonly CertificateLocator _certificateLocator;
    private readonly IHttpRequestor _requestor;
    private readonly ILogger<UpdateChecker> _logger;
    private readonly IRequestAuthenticator _requestAuthenticator;
    private readonly IMessageBus _messenger;
    private SparkleUpdater _sparkleUpdater;
    private bool _isActive;
    private string _installerPath;
    private string _installerArgs;
    /// <summary>
    /// _ifccArgs holds the Windows installer arguments, and _linuxFlag is the fallback on other
    /// systems.
    /// </summary>
    private string _ifccArgs = "--ifw-no-remove-config --ifw-create-shortcuts --ifw-update-deleteaftereachupdate";
    private const string _linuxFlag = "--";

    #endregion
}
