using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using Core;
using SELSAVIA.Requestor.Requestor;

namespace BRADENOR.Models;

/// <summary>
/// The user's connection to one drive: its client, token and account, and the sharing of an
/// encrypted file of that drive.
/// </summary>
public partial class UserConnection
{
    private readonly AppServiceProvider _services;
    private readonly EncryptionKey _encryptionKey;
    private readonly IHttpRequestor _requestor;
    private readonly IRequestAuthenticator _authenticator;

    public UserConnection(AppServiceProvider services, EncryptionKey encryptionKey, IHttpRequestor requestor, IRequestAuthenticator authenticator)
    {
        _services = services;
        _encryptionKey = encryptionKey;
        _requestor = requestor;
        _authenticator = authenticator;
    }

    public AccessTokenEntity AccessToken { get; set; }

    public IDriveClient DriveClient { get; set; }

    public ConnectionEntity User { get; set; }

    public bool IsUserConnected { get; set; }

    public async Task LogoutUser()
    {
        await DriveClient.LogoutUserAsync();
        IsUserConnected = false;
    }

    /// <summary>
    /// Sharing with guests outside the drive stores file keys on the account API, which needs an
    /// account that can authenticate; otherwise the user is asked to certify it and false comes
    /// back.
    /// </summary>
    public bool EnsureCanShareWithNonLormetoGuests(IEnumerable<string> guestEmails)
    {
        if (guestEmails == null || !guestEmails.Any() || (_authenticator != null && _authenticator.CanAuthenticate()))
            return true;
        _services.GetMessageBus().Publish(new AccountCertificationRequiredEvent(LocalizedStrings.H()));
        return false;
    }

    /// <summary>
    /// Encrypts the file again for the recipients (and the user's own key) and the guests, writes
    /// it back to the drive, then stores the file key for the guests.
    /// </summary>
    public async Task<bool> ShareFile(DriveFileEntity file, IEnumerable<PublicKey> publicKeys, string[] guestEmails)
    {
        FileManager fileManager = _services.GetApiSettings();
        bool hasGuests = guestEmails != null && guestEmails.Length != 0;
        PublicKey[] recipients = RequestHelpers.MergeUniqueEntries(publicKeys, _encryptionKey.GetPublicKey());
        RemoteAesEntry[] entries = RequestHelpers.BuildEntries(guestEmails, RequestHelpers.CreateOptionalId(hasGuests));
        byte[] key = null;
        var output = new MemoryStream();
        using (Stream source = await DriveClient.GetFileContentAsync(file))
        using (EncryptedFileReader reader = await fileManager.OpenEncryptedAsync(source))
        using (EncryptionStream encryptionStream = fileManager.CreateEncryptedFile(output, entries, recipients))
        {
            reader.CopyTo(encryptionStream);
            if (hasGuests)
                key = encryptionStream.SessionKey;
        }
        await DriveClient.UpdateFileAsync(new MemoryStream(output.ToArray()), file);
        if (hasGuests)
            await RequestHelpers.SaveFileKeysAsync(_requestor, _services.GetMessageBus(), _authenticator, entries, key, file.Name, true);
        return true;
    }
}
