/*
 * Manages the signed-in user's profile and drive connections. The profile is read once through a
 * lazily evaluated loader and cached. It is stored as JSON, encrypted with a TPM key behind a
 * four-byte header when a TPM is available, and as plain JSON otherwise. Drive connections are
 * rebuilt from stored tokens and cached until a connect, token removal or user removal clears the
 * cache. Busy and notice messages go out over the message bus, and a cache-reset message from the
 * bus drops the cached TPM key.
 */
using Microsoft.Extensions.Logging;
using System.IO;
using System.Resources;
using BRADENOR.Models;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using System.Text.Json;
using BrireBex.Core.Utils;
using System.Text;
using BrireBex.Core.Provider;
using Tpm.Client;
using Drive;
using App.Alerts;
using App.Configuration;
using App.Localization2;
using App.Providers;
using Core;

namespace App.Drives;

public class AccountManager2 : IUserDataService
{
    /// <summary>
    /// Set by OnItemReceived: true only while the last ItemHolder message carried
    /// SyncMode.Incremental.
    /// </summary>
    public bool IsBusy { get; set; }
    /// <summary>
    /// Volatile so that the new Lazy assigned in SaveProfile is seen by other threads;
    /// ExecutionAndPublication makes GetUserProfile run at most once per Lazy instance.
    /// </summary>
    private volatile Lazy<UserProfile> _userProfile;
    /// <summary>
    /// Created at most once by LoadProfile under _userProfilAccessLock and replaced by a completed
    /// task in SaveProfile.
    /// </summary>
    private Task<UserProfile> _userProfileTask;
    private readonly object _userProfilAccessLock = new ();
    private readonly object _tpmKeyAccessLock = new();
    private readonly object _userConnectionCollectionAccessLock = new ();
    private readonly ILogger<AccountManager2> _logger;

    private readonly IDriveClientProvider _driveClientProvider;
    private FilePathProvider _filePathProvider;
    private readonly ITokenStorage _tokenStorage;
    private IMessageBus _messageBus;

    private AppServiceProvider _appServiceProvider;
    /// <summary>
    /// Cached key shared by profile reads and writes; null means the next use creates it from the
    /// key store.
    /// </summary>
    private ITpmKey? _tpmKey;
    private ConnectivityMonitor _connectivityMonitor;
    private ICryptToolProvider _cryptToolProvider;
    private readonly ResourceManager _resourceManager;
    /// <summary>
    /// Null or empty means LoadUserConnections must rebuild it from the token storage.
    /// </summary>
    private ICollection<UserConnection>? _userConnectionCollection;
    private readonly SELSAVIA.Requestor.Requestor.IHttpRequestor _httpRequestor;
    private readonly AttestationProvider _attestationProvider;
    /// <summary>
    /// Prefix written before TPM-encrypted profile bytes; its presence tells GetUserProfile to
    /// decrypt.
    /// </summary>
    private static readonly byte[] _tpmVersionHeader = [ 0x54, 0x50, 0x4D, 0x01 ];

    public AccountManager2(AppServiceProvider appServiceProvider, ILogger<AccountManager2> logger,
        ITokenStorage tokenStorage, IDriveClientProvider driveClientProvider,
        FilePathProvider filePathProvider, IMessageBus messageBus,
        ConnectivityMonitor connectivityMonitor, ICryptToolProvider cryptToolProvider,
        SELSAVIA.Requestor.Requestor.IHttpRequestor httpRequestor, AttestationProvider attestationProvider)
    {
        _appServiceProvider = appServiceProvider;
        _logger = logger;
        _tokenStorage = tokenStorage;
        _driveClientProvider = driveClientProvider;
        _filePathProvider = filePathProvider;
        _messageBus = messageBus;
        _messageBus.RegisterMessageReceiver<ItemHolder>(OnItemReceived);
        _messageBus.RegisterMessageReceiver<CacheResetMessage>(OnCacheReset);
        _connectivityMonitor = connectivityMonitor;
        _cryptToolProvider = cryptToolProvider;
        _resourceManager = new ResourceManager(StringTable.ResourceBaseName(), GetType().Assembly);
        _httpRequestor = httpRequestor;
        _attestationProvider = attestationProvider;
        // The profile file is not read here; the first GetProfile or LoadProfile call triggers
        // GetUserProfile.
        _userProfile = new Lazy<UserProfile>(GetUserProfile, LazyThreadSafetyMode.ExecutionAndPublication);
    }
    
    private UserConnection CreateUserConnection()
    {
        return new UserConnection(_appServiceProvider, _cryptToolProvider.GetRecipient(), _httpRequestor, CreateRequestAuthenticator());
    }
    private CertificateAuthenticator CreateRequestAuthenticator()
    {
        return new CertificateAuthenticator(this, _cryptToolProvider.GetRecipient());
    }

    public async Task<IEnumerable<UserConnection>> GetUserConnections()
    {
        // Runs on a pool thread because LoadUserConnections blocks on token loading and on
        // connection refreshes.
        return await Task<IEnumerable<UserConnection>>.Factory.StartNew(LoadUserConnections);
    }
    
    public async Task<UserConnection> ConnectDrive<T>(Func<Task<string?>>? path) where T : IDriveType
    {
        // The matching BusyEnded is sent in the finally block below.
        _messageBus.SendMessage(new BusyStarted());
        try
        {
            //Set the default client
            var userConnection = CreateUserConnection();
            var driveClient = _driveClientProvider.Provide<IDriveClient<T>>();
            if (driveClient is IPreparableDriveClient preparableDriveClient)
            {
                // When the client needs preparing, path must be non-null; a null result aborts
                // with an empty-home-path error.
                var p = await path!();
                if (p == null) throw new Exception(StringTable.EmptyHomePath());
                preparableDriveClient.PrepareDrive(p);
            }
            userConnection.DriveClient = driveClient;
            //Connect user to drive
            var accessToken = await userConnection.DriveClient.SetAccessToken(null);
            userConnection.AccessToken = accessToken;
            userConnection.IsUserConnected = true;
            
            // The checks run in this order: an empty local-drive token means the user cancelled,
            // then a null token fails, then a local path that does not exist fails.
            if (IsEmptyFolderToken<T>(accessToken))
            {
                throw new OperationCanceledException(StringTable.UserCancelledAuthentication());
            }
            
            if (accessToken.AccessToken == null)
            {
                throw new Exception();
            }
            
            if (IsMissingFolder<T>(accessToken))
            {
                throw new DirectoryNotFoundException(StringTable.FolderDoesNotExist() + accessToken.AccessToken);
            }
            //Insert user drive in tokens DB
            await _tokenStorage.StoreAccessToken(userConnection.AccessToken);
            // Forces the next GetUserConnections call to reload so the new drive is included.
            _userConnectionCollection = null;
            return userConnection;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown without the help notice that other failures get.
            throw;
        }
        catch (Exception exception)
        {
            _messageBus.SendMessage(new LocalizedNotice(_resourceManager.GetString(StringTable.EncryptorHelpLink())));
            throw exception;
        }
        finally
        {
            // BusyEnded always follows the BusyStarted sent at the start, whether connecting
            // succeeds or fails.
            _messageBus.SendMessage(new BusyEnded());
        }
    }

    public async Task<Contact> GetUserContact()
    {
        // Keys may be null, in which case both public key fields of the contact stay null.
        var keys = _cryptToolProvider.GetRecipient().GetPublicKey();
        var userProfile = GetProfile();
        var contact = new Contact
        {
            Name = userProfile.Name,
            Email = userProfile.Email,
            PhoneNumber = userProfile.PhoneNumber,
            PublicKey = keys?.GetKey(),
            KyberPublicKey = keys?.GetValue()
        };
        // A signing certificate and an attestation issued for the current time are attached only
        // when the profile has a certificate.
        if (userProfile.HasCertificate())
        {
            contact.SigningCertificate = userProfile.Certificat;
            contact.Attestation = _attestationProvider.Issue(
                userProfile.Email!,
                userProfile.Certificat!,
                DateTimeOffset.UtcNow);
        }
        contact.Id = userProfile.Id;
        var drives = await GetUserConnections();
        // Connections of the Contact provider are left out; every other connection contributes its
        // provider and login.
        contact.driveMails = drives.Where(d => d.User.Provider != SELSAVIAProviderConstants.Contact)
            .Select(d => new DriveMail { drive = d.User.Provider, mail = d.User.Login }).ToList();

        return contact;
    }
    
    public bool IsLoggedIn()
    {
        return IsUserConnected(GetProfile(), CreateRequestAuthenticator());
    }
    
    /// <summary>
    /// A null profile passes a null certificate, so the result then depends on how
    /// HasGuidOrganizationalUnit treats null.
    /// </summary>
    private static bool IsUserConnected(UserProfile? userProfile, CertificateAuthenticator authenticator)
    {
        return authenticator.CanAuthenticate() && CertificateHelper.HasGuidOrganizationalUnit(userProfile?.Certificat);
    }

    public async Task<bool> CheckSession()
    {
        var userProfile = GetProfile();
        var authenticator = CreateRequestAuthenticator();
        // A user who is not connected has no session to check, so true is returned without a
        // request.
        if (!IsUserConnected(userProfile, authenticator))
        {
            return true;
        }

        try
        {
            var me = await GetUserContact();
            // Any non-success status or thrown exception is logged and reported as false rather
            // than propagated.
            var response = await _httpRequestor.SendCertificate(authenticator, userProfile.Certificat!,me);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("Ping user drive failed with status code " + response.StatusCode);
                return false;
            }
            return true;
        }
        catch(Exception exception)
        {
            _logger.LogError(exception, "Ping user drive failed, exception has been thrown");
            return false;
        }
    }
    
    public async Task SaveToken(AccessTokenEntity access)
    {
        // Deletes the given token from storage, clears the connection cache and announces the
        // token on the bus.
        await _tokenStorage.DeleteAccessToken(access);
        _userConnectionCollection = null;
        _messageBus.SendMessage(new AccessTokenHolder(access));
    }

    private static bool IsEmptyFolderToken<T>(AccessTokenEntity accessToken) where T : IDriveType
    {
        // Only local drives use the token as a folder path, so an empty or whitespace token there
        // counts as a cancelled choice; other drive types never match.
        if (typeof(T) == typeof(ILocalDriveType))
        {
            return string.IsNullOrWhiteSpace(accessToken?.AccessToken);
        }
        return false;
    }

    private static bool IsMissingFolder<T>(AccessTokenEntity accessToken) where T : IDriveType
    {
        // For a local drive the token is the folder path; e.g. a token naming a deleted folder
        // makes this true.
        return typeof(T) == typeof(ILocalDriveType) && !Directory.Exists(accessToken.AccessToken);
    }

    public async Task RemoveUser(string log)
    {
        // The StreamWriter overwrites the file at the shared folder path with the log text before
        // the connection cache is cleared.
        using (var writer = new StreamWriter(_filePathProvider.GetSharedFolderPath()))
        {
            await writer.WriteAsync(log);
        }
        _userConnectionCollection = null;
    }

    public UserProfile GetProfile()
    {
        // The first call runs GetUserProfile; later calls return the cached result, null included,
        // until SaveProfile replaces the Lazy.
        return _userProfile.Value;
    }

    public Task<UserProfile> LoadProfile()
    {
        lock (_userProfilAccessLock)
        {
            // The task is created once and reused, so concurrent callers share the same load;
            // LongRunning keeps the blocking file and TPM work off short-lived pool threads.
            _userProfileTask ??= Task.Factory.StartNew(GetUserProfileTask, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return _userProfileTask;
        }
    }

    private ITpmKey? GetInitialisedTpmKey()
    {
        // Fast path: reuse the cached key without taking the lock
        var pageKey = _tpmKey;
        if (pageKey != null)
            return pageKey;

        lock (_tpmKeyAccessLock)
        {
            // Double-check: another thread may have created it while we waited.
            pageKey = _tpmKey;
            if (pageKey != null)
                return pageKey;

            // The key store is disposed after the key is taken from it, while the key itself stays
            // cached in _tpmKey until DisposeTpmKey.
            var keyStore = TpmKeyStoreFactory.Create();
            pageKey = keyStore.GetKey(ApplicationConstants.CertificatePassPhrase);
            _tpmKey = pageKey;
            keyStore.Dispose();
            return pageKey;
        }
    }

    private void DisposeTpmKey()
    {
        // Uses the same lock as creation so a key is not disposed while another thread is creating
        // it; the next use creates a fresh key.
        lock (_tpmKeyAccessLock)
        {
            _tpmKey?.Dispose();
            _tpmKey = null;
        }
    }

    private UserProfile? GetUserProfile()
    {
        // A missing file yields a null profile, which the Lazy then caches.
        if (!File.Exists(_filePathProvider.GetProfileFilePath()))
        {
            return null;
        }

        var bytes = File.ReadAllBytes(_filePathProvider.GetProfileFilePath());
        string json;
        if (TpmKeyStoreFactory.IsTpmAvailable())
        {
            // With a TPM present, a file may still be plain JSON because StoreUserProfile falls
            // back to plain JSON when encryption fails.
            if (HasTpmVersionHeader(bytes))
            {
                try
                {
                    var tpmKey = GetInitialisedTpmKey()!;
                    // The header is sliced off and only the remaining bytes are decrypted; a
                    // decryption failure yields a null profile.
                    json = Encoding.UTF8.GetString(tpmKey!.Decrypt(bytes[_tpmVersionHeader.Length..]));
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, StringTable.CannotDecryptUserProfile());
                    return null;
                }
            }
            else
            {
                // A plain-JSON file found on a TPM machine is rewritten encrypted through
                // StoreUserProfile, and the JSON already read is still used for the return value.
                json = Encoding.UTF8.GetString(bytes);
                try
                {
                    var fromFile = JsonSerializer.Deserialize<UserProfile>(json, ProfilePathProvider.GetJsonOptions());
                    if (fromFile != null)
                    {
                        StoreUserProfile(fromFile);
                    }
                }
                catch (Exception exception)
                {
                    // A failed rewrite is only logged; the profile is still parsed from the plain
                    // JSON below.
                    _logger.LogError(exception, StringTable.CannotStreamUserProfileRemoval());
                }
            }
        }
        else
        {
            json = Encoding.UTF8.GetString(bytes);
        }
        try
        {
            // Parse errors yield null; a parsed profile gets any missing identifiers filled in.
            return AddMissingPropertyToUserProfile(JsonSerializer.Deserialize<UserProfile>(json, ProfilePathProvider.GetJsonOptions()));
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, StringTable.CannotStreamUserProfileFile());
            return null;
        }
    }
    
    public void SaveProfile(UserProfile? userProfile)
    {
        // The file is written first, so the replacement Lazy rereads the new contents on the next
        // GetProfile.
        StoreUserProfile(userProfile);
        _userProfile = new Lazy<UserProfile>(GetUserProfile, LazyThreadSafetyMode.ExecutionAndPublication);
        lock (_userProfilAccessLock)
        {
            // Later LoadProfile calls get the saved object directly instead of the earlier load
            // task.
            _userProfileTask = Task.FromResult(userProfile);
        }
    }

    private void StoreUserProfile(UserProfile? userProfile)
    {
        var json = JsonSerializer.Serialize(userProfile, ProfilePathProvider.GetJsonOptions());

        if (TpmKeyStoreFactory.IsTpmAvailable())
        {
            try
            {
                var tpmKey = GetInitialisedTpmKey()!;
                // The output is the header followed by the ciphertext, e.g. four header bytes then
                // the encrypted UTF-8 JSON, which HasTpmVersionHeader detects on read.
                File.WriteAllBytes(_filePathProvider.GetProfileFilePath(), _tpmVersionHeader
                    .Concat(tpmKey.Encrypt(Encoding.UTF8.GetBytes(json))).ToArray());
            }
            catch(Exception exception)
            {
                // If the key cannot be created or encryption fails, the profile is still saved, as
                // plain JSON.
                _logger.LogError(exception, StringTable.CannotCreateTPMIdentityKey());
                SaveUserProfileJson(json);
            }
            
        }
        else
        {
            SaveUserProfileJson(json);
        }
    }

    private void SaveUserProfileJson(string json)
    {
        using var writer = new StreamWriter(_filePathProvider.GetProfileFilePath());
        writer.Write(json);
        writer.Flush();
    }

    private static bool HasTpmVersionHeader(byte[] bytes)
    {
        // The length must exceed the header, so a file holding only the four header bytes is read
        // as plain JSON.
        return bytes.Length > _tpmVersionHeader.Length &&
               bytes.AsSpan().StartsWith(_tpmVersionHeader);
    }

    private IEnumerable<UserConnection> LoadUserConnections()
    {
        lock (_userConnectionCollectionAccessLock)
        {
            // An empty collection is reloaded on every call, so a user with no tokens triggers a
            // storage read each time.
            if (_userConnectionCollection is null || _userConnectionCollection.Count == 0)
            {
                // The field is assigned before the loop, so if a refresh throws, the connections
                // added up to that point stay cached.
                _userConnectionCollection = [];
                _logger.LogInformation(StringTable.RetrievingUserConnectionFromDB());
                var tokens = TaskSyncExtensions.WaitForResult(_tokenStorage.GetAllTokensInTokenFile(false));
                foreach (var token in tokens)
                {
                    _logger.LogInformation(StringTable.AddingUserConnection(), token.AccountId);
                    IDriveClient? driveClient = null!;
                    driveClient = _driveClientProvider.Provide(token.Provider);
                    var userConnection = CreateUserConnection();
                    userConnection.AccessToken = token;
                    userConnection.DriveClient = driveClient;
                    // Offline, connections are added with their stored token and no refresh,
                    // except for the default provider, which is refreshed anyway.
                    if (_connectivityMonitor.IsOnline || token.Provider == SELSAVIAProviderConstants.DefaultCYDAPIKey)
                    {
                        try
                        {
                            RefreshConnectionAsync(userConnection).Wait();
                        }catch(AggregateException)
                        {
                            _logger.LogDebug(StringTable.TryToRemovedDriveFromTheList());
                            // Token removal runs in the background and the failure is rethrown to
                            // the caller of GetUserConnections.
                            Task.Run(async () => await RemoveStoredTokenAsync(token));
                            throw;
                        }
                        
                    }
                    _userConnectionCollection.Add(userConnection);
                }
            }
            return _userConnectionCollection;
        }
    }

    private async Task RemoveStoredTokenAsync(AccessTokenEntity token)
    {
        try
        {
            await SaveToken(token);
        }
        catch (Exception e)
        {
            // Failures while removing the token are only logged because nothing awaits this task.
            _logger.LogError(StringTable.CorruptedDriveCannotBeConnected(), e);
        }
    }

    public async Task RefreshConnectionAsync(UserConnection? connection)
    {
        // The client returns a refreshed token from the stored one, and the user information is
        // then read through the same client.
        connection!.AccessToken = await connection.DriveClient!.SetAccessToken(connection.AccessToken);
        connection.User = await connection.DriveClient.GetUserInformationsAsync();
        connection.IsUserConnected = true;
        _tokenStorage.StoreAccessToken(connection.AccessToken);
    }

    private void OnItemReceived(ItemHolder message)
    {
        // Any other sync mode clears the busy flag.
        IsBusy = message.Item == SyncMode.Incremental;
    }

    private void OnCacheReset(CacheResetMessage message)
    {
        // Drops the cached TPM key; the next profile read or write creates a new one.
        DisposeTpmKey();
    }

    private UserProfile? GetUserProfileTask()
    {
        // Reads through the Lazy so the task and GetProfile share one file load.
        return _userProfile.Value;
    }

    private UserProfile? AddMissingPropertyToUserProfile(UserProfile? userProfile)
    {
        var changed = false;
        // An empty Id or DeviceId gets a new GUID, and the profile is saved once if either value
        // changed, so the same identifiers come back on later reads.
        if (userProfile.Id == Guid.Empty)
        {
            userProfile.Id = Guid.NewGuid();
            changed = true;
        }
        if (userProfile.DeviceId == Guid.Empty)
        {
            userProfile.DeviceId = Guid.NewGuid();
            changed = true;
        }
        if (changed)
        {
            StoreUserProfile(userProfile);
        }
        return userProfile;
    }
}
