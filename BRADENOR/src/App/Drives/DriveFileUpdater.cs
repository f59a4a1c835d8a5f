using System;
using System.IO;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using BRADENOR.ViewModels.Interfaces;
using BrireBex.Core.Entity;
using SELSAVIA.Requestor.Requestor;

namespace App.Drives;

/// <summary>
/// Puts a local encrypted file opened for editing back in place once the edited copy changed: the
/// copy is encrypted again for the same recipients over the original file (its Name is the
/// path), and the guests' file key is stored again under a new id.
/// </summary>
public class DriveFileUpdater : ITempFileReleaseHandler
{
    private readonly FileManager _fileManager;
    private readonly EncryptionKey _encryptionKey;
    private readonly IHttpRequestor _requestor;
    private readonly IMessageBus _messageBus;
    private readonly IRequestAuthenticator _authenticator;

    public DriveFileUpdater(FileManager fileManager, EncryptionKey encryptionKey, IHttpRequestor requestor, IMessageBus messageBus, IRequestAuthenticator authenticator)
    {
        _fileManager = fileManager;
        _encryptionKey = encryptionKey;
        _requestor = requestor;
        _messageBus = messageBus;
        _authenticator = authenticator;
    }

    public async Task Update(string path, DriveFileEntity file, PublicKey[] pubKeys, RemoteAesEntry[] remoteAesEntries, Action value)
    {
        RemoteAesEntry[] entries = RequestHelpers.AssignNewIds(remoteAesEntries);
        bool hasEntries = entries != null && entries.Length != 0;
        byte[] key = null;
        using (Stream input = File.OpenRead(path))
        using (var output = new FileStream(file.Name, FileMode.Create, FileAccess.Write))
        using (EncryptionStream encryptionStream = _fileManager.CreateEncryptedFile(output, entries, RequestHelpers.MergeUniqueEntries(pubKeys, _encryptionKey.GetPublicKey())))
        {
            input.CopyTo(encryptionStream);
            if (hasEntries)
                key = encryptionStream.SessionKey;
        }
        if (hasEntries)
            await RequestHelpers.SaveFileKeysAsync(_requestor, _messageBus, _authenticator, entries, key, Path.GetFileName(file.Name), true);
        value?.Invoke();
    }
}
