/*
 * Exports and imports a user account as JSON and keeps the local profile and its key material up
 * to date. Export encrypts the contacts and the access tokens separately, Base64-encodes each and
 * places them beside the plain profile. An imported JSON is read by DeserializeUser and checked by
 * CheckUserKeys. A profile whose public key differs from the local one is published on the bus. A
 * key pair this device holds makes the import save the profile and wait for AccountUnlocked, when
 * SyncUserDataAsync decrypts and stores the contacts and tokens and drops its own subscription.
 * The other methods read or change the stored profile, export key material, or re-encrypt key
 * pairs under a new password.
 */
using App.Alerts;
using App.Drives;
using App.Providers;
using Core;
using BRADENOR.Models;
using LanroRen.Core;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using BrireBex.Core.Entity;

namespace BRADENOR.Services;

public class AccountManager : IAccountManager
{
    public AccountManager(
        IContactManager contactManager, 
        ITokenStorage tokenStorage,
        IUserDataService userProfileStorage,
        IConnectionStore encryptor,
        IMessageBus messenger,
        FileManager fileManager,
        EncryptionKey keyPairManager,
        ILogger<AccountManager> logger,
        FilePathProvider fileSystemProvider)
    {
        _contactManager = contactManager;
        _tokenStorage = tokenStorage;
        _userProfileStorage = userProfileStorage;
        _encryptor = encryptor;
        _messenger = messenger;
        _keyPairManager = keyPairManager;
        _logger = logger;
        _fileSystemProvider = fileSystemProvider;
    }
    
    public async Task<string> ExportUserAsync()
    {
        EncryptUser user = new EncryptUser();
        var contacts = await _contactManager.GetAllContacts(false);
        // Each part is encrypted with no recipient public keys passed, while the profile itself is
        // serialized unencrypted.
        user.EncryptContacts = Encrypt(contacts);
        var accesstokens = await _tokenStorage.GetAllTokensInTokenFile(true);
        user.EncryptAccessToken = Encrypt(accesstokens);
        user.UserProfile = _userProfileStorage.GetProfile();

        return JsonSerializer.Serialize(user, ProfilePathProvider.GetJsonOptions());
    }

    public EncryptUser CheckUserKeys(EncryptUser user)
    {
        _logger.LogDebug($"{AccountCommand.DemandAddUserFromExternApps} {user.UserProfile.Email}");
        // The bus path is taken only when a local profile file exists and its public key differs
        // from the imported one. With no local profile, or with matching keys, the import goes
        // straight to ApplyUserKeys and its result is returned.
        if (File.Exists(_fileSystemProvider.GetProfileFilePath()) && !BackupKeyEncryptor.ParsePublicKeyPem(_userProfileStorage.GetProfile().KeyPair).Equals(BackupKeyEncryptor.ParsePublicKeyPem(user.UserProfile.KeyPair)))
        {
            // On a key mismatch the user is handed to subscribers, and the input is returned
            // unchanged.
            _messenger.Send<CryptoUserHolder>(new CryptoUserHolder(user));
        }
        else
        {
            return ApplyUserKeys(user);
        }

        return user;
    }

    /// <summary>
    /// The user is accept to add user, if the user is authenticate, just add, otherwise, demand user to authenticate and added
    /// </summary>
    /// <param name="user">The user to add</param>
    public EncryptUser ApplyUserKeys(EncryptUser user)
    {
        // If this device already holds the imported key pair, the profile is saved now, and the
        // contacts and tokens wait for the next AccountUnlocked message. Otherwise nothing is
        // saved and the user is only published on the bus.
        if (KeyPairExist(user.UserProfile.KeyPair))
        {
            // The lambda reads _subscription when the message arrives, when it holds this
            // subscription, so SyncUserDataAsync can unsubscribe it after one run.
            _subscription = _messenger.Subscribe<AccountUnlocked>(_ => SyncUserDataAsync(user, _subscription));
            _userProfileStorage.SaveProfile(user.UserProfile);
            _messenger.Send<ImportedProfileSaved>(new ImportedProfileSaved());
        }
        else
        {
            _logger.LogDebug($"{AccountCommand.AccountNotExists} {user.UserProfile.Email}");
            _messenger.Send<EncryptedUserHolder>(new EncryptedUserHolder(user));
        }

        return user;
    }

    public EncryptUser DeserializeUser(string json)
    {
        var jsonObject = JsonSerializer.Deserialize<EncryptUser>(json, ProfilePathProvider.GetJsonOptions());

        // When the JSON has no UserProfile member, the same text is read again as a bare
        // UserProfile and attached. This lets exports that hold only the profile still load.
        if (jsonObject.UserProfile == null)
        {
            _logger.LogDebug(AccountCommand.VersionTooOldEncryptPrefix);
            //Ancienne version
            jsonObject.UserProfile = JsonSerializer.Deserialize<UserProfile>(json, ProfilePathProvider.GetJsonOptions());
        }

        return jsonObject;
    }

    private bool KeyPairExist(string keyPair)
    {
        try
        {
            // The cast assumes the injected EncryptionKey is a CertificateOptions, otherwise it
            // throws InvalidCastException. A CryptoException from the check reaches the caller.
            return ((CertificateOptions)_keyPairManager).Exists(keyPair);
        }
        catch (CryptoException badPasswordException)
        {
            throw badPasswordException;
        }
    }
    
    /// <summary>
    /// Las, finalised the add user
    /// </summary>
    /// <param name="user">User to add</param>
    /// <param name="subscription">Subscription to messenger</param>
    public async Task SyncUserDataAsync(EncryptUser user, ISubscription subscription)
    {
        // Each part is optional, and a null field skips its step. The subscription is removed once
        // both steps finish.
        if (user.EncryptContacts != null)
        {
            var contacts = DecodeFromBase64IntoObject<List<Contact>>(user.EncryptContacts);
            await _contactManager.SaveContacts(contacts);
            await _contactManager.GetAllContacts(false);
            _messenger.Send<FlagHolder>(new FlagHolder());
        }

        if (user.EncryptAccessToken != null)
        {
            var tokens = DecodeFromBase64IntoObject<List<AccessTokenEntity>>(user.EncryptAccessToken);
            foreach (AccessTokenEntity token in tokens)
            {
                // Tokens whose provider equals GlobalResource.DeliveryException are skipped, and
                // every other token is stored one by one.
                if (token.Provider != GlobalResource.DeliveryException) 
                    await _tokenStorage.StoreAccessToken(token);
            }
            _messenger.Send<AccountDataChanged>(new AccountDataChanged());
        }

        _messenger.Unsubscribe(subscription);
    }

    private string Encrypt<T>(T obj) where T : class
    {
        string json = JsonSerializer.Serialize(obj, ProfilePathProvider.GetJsonOptions());
        // The data goes to UTF-8 JSON with the shared options, then is encrypted and turned into
        // Base64. DecodeFromBase64IntoObject undoes these steps in reverse order and ignores the
        // decrypt call's out value.
        var encryptByteArray = _encryptor.Encrypt(System.Text.Encoding.UTF8.GetBytes(json), Array.Empty<PublicKey>());
        return Convert.ToBase64String(encryptByteArray);
    }

    private T DecodeFromBase64IntoObject<T>(string encrypt) where T : class
    {
        var decryptByteArray = _encryptor.Decrypt(Convert.FromBase64String(encrypt), out _);
        string json = System.Text.Encoding.UTF8.GetString(decryptByteArray);
        return JsonSerializer.Deserialize<T>(json, ProfilePathProvider.GetJsonOptions());
    }

    public string GetEmail()
    {
        return _userProfileStorage.GetProfile().Email;
    }

    public string GetRsaKey()
    {
        // The exports and the private key all come from the standard RSA key of the injected key
        // manager, cast as in KeyPairExist.
        return ((CertificateOptions)_keyPairManager).ExportPrivate(RsaKeyType.Standard);
    }

    public string GetPublicKey()
    {
        return ((CertificateOptions)_keyPairManager).ExportPublic(RsaKeyType.Standard);
    }

    public AsymmetricKeyParameter GetPrivateKey()
    {
        return ((CertificateOptions)_keyPairManager).GetKeyPair(RsaKeyType.Standard).Private;
    }

    public string GetCertificate()
    {
        return _userProfileStorage.GetProfile().Certificat;
    }

    /// <summary>
    /// Each profile update reads, changes and saves the whole profile, so both fields change in one
    /// save.
    /// </summary>
    public void UpdateContactDetails(string name, string tel)
    {
        var profile = _userProfileStorage.GetProfile();
        profile.Name = name;
        profile.PhoneNumber = tel;
        _userProfileStorage.SaveProfile(profile);
    }

    public void SetCertificate(string certificat)
    {
        var profile = _userProfileStorage.GetProfile();
        profile.Certificat = certificat;
        _userProfileStorage.SaveProfile(profile);
    }

    /// <summary>
    /// KeyPair is always re-encrypted, but a blank SigKeyPair or KemKeyPair is kept as it is. The
    /// profile changes in memory only and is not saved here.
    /// </summary>
    public void ChangePassword(UserProfile userProfile, string oldPassword, string password)
    {
        string keyPair = ReEncrypt(userProfile.KeyPair, oldPassword, password);
        string sigKeyPair = string.IsNullOrWhiteSpace(userProfile.SigKeyPair) ? userProfile.SigKeyPair : ReEncrypt(userProfile.SigKeyPair, oldPassword, password);
        string cipherKeyPair = string.IsNullOrWhiteSpace(userProfile.KemKeyPair) ? userProfile.KemKeyPair : ReKemEncrypt(userProfile.KemKeyPair, oldPassword, password);
        
        userProfile.KeyPair = keyPair;
        userProfile.SigKeyPair = sigKeyPair;
        userProfile.KemKeyPair = cipherKeyPair;
    }
    
    private static string ReEncrypt(string keyPair, string oldPassword, string password)
    {
        // With no old password, a key pair for which IsInvalidPem reports true is returned
        // unchanged. Every other case is exported under the new password.
        if (oldPassword == null && BackupKeyEncryptor.IsInvalidPem(keyPair))
        {
            return keyPair;
        }
        return BackupKeyEncryptor.ExportKeyPairPem(keyPair, oldPassword, password);
    }

    private static string ReKemEncrypt(string keyPair, string oldPassword, string password)
    {
        // The KEM bundle follows the same rule, but the pass-through test is whether the text is a
        // public key PEM.
        if (oldPassword == null && BackupKeyEncryptor.IsPublicKeyPem(keyPair))
        {
            return keyPair;
        }
        return BackupKeyEncryptor.ExportKemBundle(keyPair, oldPassword, password);
    }
    
    private readonly IContactManager _contactManager;
    private readonly ITokenStorage _tokenStorage;
    private readonly ILogger<AccountManager> _logger;
    private readonly IUserDataService _userProfileStorage;
    private readonly IConnectionStore _encryptor;
    private ISubscription _subscription;
    private readonly IMessageBus _messenger;
    private readonly FilePathProvider _fileSystemProvider;
    private readonly EncryptionKey _keyPairManager;
}

/// <summary>
/// The log texts of the account import.
/// </summary>
internal static class AccountCommand
{
    /// <summary>
    /// These are debug log texts, and the first two get the user's email appended.
    /// </summary>
    public const string DemandAddUserFromExternApps = "Account import requested for";
    public const string AccountNotExists = "No key pair on this device for";
    public const string VersionTooOldEncryptPrefix = "Account export of an older version: reading it as a bare profile";
}
