using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Configuration;
using Avalonia.Controls;
using Avalonia.Input;
using BRADENOR.Models;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;

namespace App.Providers;

/// <summary>
/// The in-process message bus (MessageBus). Callers name its publish and subscribe under several
/// names; each of those forwards to the one MessageBus holds.
/// </summary>
public interface IMessageBus
{
    void Publish<TMessageType>(TMessageType message);
    ISubscription Subscribe<TMessageType>(Action<TMessageType> action, object target = null);
    void Unsubscribe(ISubscription subscription);
    void UnsubscribeTarget(object target);

    void A<T>(T message) => Publish(message);
    void Send<T>(T message) => Publish(message);
    void SendMessage<T>(T message) => Publish(message);
    void Publier<T>(T message) => Publish(message);
    void GetEvent<T>(T message) => Publish(message);
    ISubscription A<T>(Action<T> action, object target) => Subscribe(action, target);
    ISubscription GetEvent<T>(Action<T> action, object target) => Subscribe(action, target);
    ISubscription Register<T>(Action<T> action, object target) => Subscribe(action, target);
    ISubscription RegisterMessageReceiver<T>(Action<T> action) => Subscribe(action);
    ISubscription On<T>(Action<T> action) => Subscribe(action);
    /// <summary>Drops every handler registered for the target before it registers them again.</summary>
    void Register(object target) => UnsubscribeTarget(target);
}

/// <summary>
/// The user's settings file (SettingsStore).
/// </summary>
public interface ISettingsStore
{
    string GetLocalization();
    string GetDownloadPath();
    bool GetConfirmPopup();
    bool GetConfirmPopupDeleteFolder();
    int GetLastDriveSelected();
    int GetInactivityTimeoutMinutes();
    void SetDownloadPath(string dowloadPath);
    void SetLocalization(string localization);
    void SetConfirmPopup(bool confirmPopup);
    void SetConfirmPopupDeleteFolder(bool confirmPopupdf);
    void SetLastDriveSelected(int lastdriveselected);
    void SetInactivityTimeoutMinutes(int value);

    string Language => GetLocalization();
    int GetInactivityTimeout() => GetInactivityTimeoutMinutes();
    void SetInactivityTimeout(int value) => SetInactivityTimeoutMinutes(value);
    bool IsMinimizeMessageDisplayed() => GetConfirmPopup();
    void SetHideMinimizeMessage(bool value) => SetConfirmPopup(value);
    bool IsDeleteFolderCheckBoxChecked() => GetConfirmPopupDeleteFolder();
    void SaveDeleteFolderCheckBox(bool value) => SetConfirmPopupDeleteFolder(value);
}

/// <summary>
/// The program's folders (ProfilePathProvider).
/// </summary>
public interface FilePathProvider
{
    object GetSyncRoot();
    string GetDataFolderPath();
    string GetProfileFilePath();
    string GetTemporaryFolderPath();
    string GetSharedFolderPath();
    Settings? LoadSettings(string settingsFile);
}

/// <summary>
/// Hands out the registered services (ServiceResolver).
/// </summary>
public interface AppServiceProvider
{
    IContactManager GetContactManager();
    IMessageBus GetMessageBus();
    FileManager GetApiSettings();
    ILogger<T> GetLogger<T>();
    ILoggerFactory GetLoggerFactory();
    IUserDataService GetUserProvider();
    FileDialogService GetStorage();
    ICacheService GetCache();
    INotificationService GetNotifications();
    INavigationService GetNavigation();
    CommandDispatcher GetConfiguration();
    CertificateLocator GetScheduler();

    FileManager GetFileManager() => GetApiSettings();
    IUserDataService GetUserDataService() => GetUserProvider();
    FileDialogService GetFileDialogService() => GetStorage();
    ICacheService GetCacheService() => GetCache();
}

/// <summary>
/// The organisation's settings fetched from the licence server (LicenseClient).
/// </summary>
public interface CertificateLocator
{
    Task<Dictionary<string, string>> GetLicenseDataAsync();
    Task SetSettingAsync(string g, string? h);

    Task<Dictionary<string, string>> GetSettingsDic() => GetLicenseDataAsync();
    Task CreateSetting(string key, string? value) => SetSettingAsync(key, value);

    /// <summary>
    /// The value held under key, or defaultValue when there is no data or no such key.
    /// </summary>
    async Task<string> GetSettingOrDefaultAsync(string key, string defaultValue)
    {
        var data = await GetLicenseDataAsync();
        return data != null && data.TryGetValue(key, out var value) ? value : defaultValue;
    }
}

/// <summary>
/// Encrypts, decrypts, saves and opens the files of a drive (DriveFileProcessor).
/// </summary>
public interface FileManager
{
    Task<EncryptedFileReader> OpenEncryptedAsync(System.IO.Stream source);
    EncryptedFileReader OpenEncrypted(System.IO.Stream source);
    EncryptionStream CreateEncryptedFile(System.IO.Stream source, RemoteAesEntry[] aesEntries, params PublicKey[] recipientKeys);
    byte[] EncryptWithKeys(System.IO.Stream source, PublicKey[] publicKeys);
    IEnumerable<string> ReadRecipientNames(System.IO.Stream source);
    Task SaveStreamAsync(System.IO.Stream source, string fileName, bool decrypt = true);
    Task ExtractStreamAsync(System.IO.Stream source, string targetPath);
    byte[] ToByteArray(System.IO.Stream source);
    void WriteStreamToFile(System.IO.Stream source, string path);
    void WriteBytesToFile(byte[] source, string path);
    byte[] EncryptWithPublicKeys(System.IO.Stream source, params PublicKey[] publicKeys);
    byte[] DecryptAndGetKeys(System.IO.Stream source);
    Task<DecryptFileInfos> DecryptFileAsync(System.IO.Stream source, BrireBex.Core.Entity.DriveFileEntity driveFileEntity);
    Task<PublicKey[]> LoadPublicKeysAsync(System.IO.Stream source, BrireBex.Core.Entity.DriveFileEntity driveFileEntity);
    Task<FileRecipients> LoadRecipientsAsync(System.IO.Stream source, BrireBex.Core.Entity.DriveFileEntity driveFileEntity);
    Task OpenDecryptedFileAsync(DecryptFileInfos decryptResult, BrireBex.Core.Entity.DriveFileEntity driveFileEntity, BRADENOR.ViewModels.Interfaces.ITempFileReleaseHandler tempFileReleaseHandler);
    void OpenFileAsync(string path);
    void ClearTempFolder();

    EncryptionStream A(System.IO.Stream source, RemoteAesEntry[] aesEntries, params PublicKey[] recipientKeys) => CreateEncryptedFile(source, aesEntries, recipientKeys);
    void A(string path) => OpenFileAsync(path);
    Task A(System.IO.Stream source, string targetPath) => ExtractStreamAsync(source, targetPath);
}

/// <summary>
/// Issues a certificate request for the signed-in user (CsrSubmitter).
/// </summary>
public interface CsrService
{
    Task RegisterAsync(Guid? requestId = null);
    Task<bool> CheckRegistrationAsync(Guid? requestId);

    Task CreateOrganizationFromCSRAsync(Guid? organizationId) => RegisterAsync(organizationId);
    Task VerifyAccountOwner(Guid? organizationId) => RegisterAsync(organizationId);
    Task<bool> SubmitCsrAsync(Guid? requestId) => CheckRegistrationAsync(requestId);
}

/// <summary>
/// The user's groups and their keys (GroupCatalog); it also resolves group keys for decryption.
/// </summary>
public interface IGroupService : IGroupFilter
{
    IReadOnlyList<Group> SnapshotGroups();
    bool IsGroupsUnavailable { get; }
    Task<IReadOnlyList<Group>> GetGroupsAsync();
    Task Refresh();
    bool HasMembers(Group g);
    Task<bool> LoadAllMembersAsync();

    IReadOnlyList<Group> ListGroups() => SnapshotGroups();
    bool AreGroupsUnavailable() => IsGroupsUnavailable;
    Task<bool> LoadGroupPublicKeysAsync() => LoadAllMembersAsync();
    bool HasPublicKeyLoaded(Group g) => HasMembers(g);
}

/// <summary>
/// Ends the session after a time without activity (InactivityTimer).
/// </summary>
public interface IBackgroundService
{
    void ResetTimer();
    void OnPointerPressed(TopLevel topLevel, PointerPressedEventArgs e);

    void ActivityHandler(TopLevel topLevel, PointerPressedEventArgs e) => OnPointerPressed(topLevel, e);
    void StopActivityHandler() => ResetTimer();
}

/// <summary>
/// The command line of this launch and of later launches (ArgumentPipeServer).
/// </summary>
public interface IStartManagerService
{
    string[] GetStartupArguments();
    Task ProcessStartupAsync();

    Task ProcessCommandLineForUis() => ProcessStartupAsync();
}

/// <summary>
/// Handles the arguments a later launch passes on.
/// </summary>
public interface IStartupHandler
{
    Task HandleArgumentsAsync(string[] args);
}

/// <summary>
/// The account's import, export and keys (BRADENOR.Services.AccountManager).
/// </summary>
public interface IAccountManager
{
    Task<string> ExportUserAsync();
    EncryptUser CheckUserKeys(EncryptUser user);
    EncryptUser ApplyUserKeys(EncryptUser user);
    EncryptUser DeserializeUser(string json);
    Task SyncUserDataAsync(EncryptUser user, ISubscription subscription);
    string GetEmail();
    string GetRsaKey();
    string GetPublicKey();
    AsymmetricKeyParameter GetPrivateKey();
    string GetCertificate();
    void UpdateContactDetails(string name, string tel);
    void SetCertificate(string certificat);
    void ChangePassword(UserProfile userProfile, string oldPassword, string password);
}

/// <summary>
/// Decrypts the values the licence server sends (ResourceDecryptor).
/// </summary>
public interface DecryptorBase
{
    string DecryptString(string cipherText);

    string A(string cipherText) => DecryptString(cipherText);
}

/// <summary>
/// Asks the user for the server address (StartupService).
/// </summary>
public interface INavigationService
{
    Task<string> InitializeAsync();
}

/// <summary>
/// One at a time: callers wait for their turn and release it afterwards.
/// </summary>
public interface ICacheService
{
    Task WaitAsync();
    void Release();
}

/// <summary>
/// Names of the files written when a file is encrypted or decrypted.
/// </summary>
public interface INotificationService
{
    /// <summary>
    /// The name, or the name with " (n)" before its extension for the first n not taken by another
    /// file of the list.
    /// </summary>
    string GenerateUniqueName(IEnumerable<BrireBex.Core.Entity.DriveFileEntity> files, string name);

    /// <summary>The name an encrypted copy of the file gets: its name plus the wrapper extension.</summary>
    static string CryptName(string name) => name + Constants.dotcyd;

    /// <summary>The name the decrypted copy gets: the wrapper extension removed, if it is there.</summary>
    static string deCryptName(string name) =>
        name != null && name.EndsWith(Constants.dotcyd, StringComparison.OrdinalIgnoreCase) ? name[..^Constants.dotcyd.Length] : name;

    static string A(string path) => deCryptName(path);
}

/// <summary>
/// The texts shown for a failed request.
/// </summary>
public interface IAppSettings
{
    string GetMessage(System.Net.HttpStatusCode statusCode);
}

/// <summary>
/// Keeps the program up to date (UpdateChecker).
/// </summary>
public interface IDeviceRegistry
{
    Task StartUpdaterAsync();
    void InstallUpdate();
}
