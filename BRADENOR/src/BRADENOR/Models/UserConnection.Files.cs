using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using App.Configuration;
using App.Providers;
using BrireBex.Core.Entity;
using Core;

namespace BRADENOR.Models;

/// <summary>
/// What the file browser does to the files of this connection's drive: encrypt or decrypt one in
/// place, upload local files and folders, move items, and put back a file edited locally.
/// </summary>
public partial class UserConnection
{
    /// <summary>
    /// Writes the encrypted (crypt) or decrypted copy of the file beside it under targetFileName,
    /// then removes the file it was made from.
    /// </summary>
    public async Task SendUpdate(DriveFileEntity file, bool crypt, string targetFileName, string? parentRefDriveId)
    {
        FileManager fileManager = _services.GetApiSettings();
        var output = new MemoryStream();
        using (Stream source = await DriveClient.GetFileContentAsync(file))
        {
            if (crypt)
            {
                using (EncryptionStream encryptionStream = fileManager.CreateEncryptedFile(output, Array.Empty<RemoteAesEntry>(), _encryptionKey.GetPublicKey()))
                    source.CopyTo(encryptionStream);
            }
            else
            {
                using (EncryptedFileReader reader = await fileManager.OpenEncryptedAsync(source))
                    reader.CopyTo(output);
            }
        }
        await DriveClient.CreateFileAsync(new MemoryStream(output.ToArray()), targetFileName, file.ParentId ?? RootId());
        await DriveClient.DeleteFileAsync(file);
    }

    /// <summary>
    /// Encrypts the file edited at path again for the given keys and replaces the drive's copy.
    /// </summary>
    public async Task Update(string path, DriveFileEntity file, string? parentRefDriveId, PublicKey[] pubKeys, RemoteAesEntry[] remoteAesEntries)
    {
        FileManager fileManager = _services.GetApiSettings();
        RemoteAesEntry[] entries = RequestHelpers.AssignNewIds(remoteAesEntries);
        bool hasEntries = entries != null && entries.Length != 0;
        byte[] key = null;
        var output = new MemoryStream();
        using (Stream input = File.OpenRead(path))
        using (EncryptionStream encryptionStream = fileManager.CreateEncryptedFile(output, entries, RequestHelpers.MergeUniqueEntries(pubKeys, _encryptionKey.GetPublicKey())))
        {
            input.CopyTo(encryptionStream);
            if (hasEntries)
                key = encryptionStream.SessionKey;
        }
        await DriveClient.UpdateFileAsync(new MemoryStream(output.ToArray()), file, parentRefDriveId);
        if (hasEntries)
            await RequestHelpers.SaveFileKeysAsync(_requestor, _services.GetMessageBus(), _authenticator, entries, key, file.Name, true);
    }

    /// <summary>
    /// Uploads local files, and folders with their content, into the folder shown; a name already
    /// taken there gets a number.
    /// </summary>
    public async Task UploadMany(string[] filePaths, int count, int countImported, ObservableCollection<DisplayableDriveFileEntity> filesToDisplay,
        List<DriveFileEntity> allFiles, ObservableCollection<DriveFileEntity> actualPath)
    {
        string parentId = actualPath.LastOrDefault()?.Id ?? RootId();
        foreach (string path in filePaths)
            await UploadPath(path, parentId, filesToDisplay?.Cast<DriveFileEntity>().ToList() ?? allFiles ?? new List<DriveFileEntity>());
    }

    public async Task MoveFiles(List<DriveFileEntity> filesToMove, string destinationFolderId)
    {
        foreach (DriveFileEntity file in filesToMove)
            await DriveClient.MoveFileAsync(file, destinationFolderId);
    }

    private async Task UploadPath(string path, string parentId, List<DriveFileEntity> siblings)
    {
        string name = _services.GetNotifications().GenerateUniqueName(siblings, Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar)));
        if (Directory.Exists(path))
        {
            DriveFileEntity folder = await DriveClient.CreateDriveFolderAsync(name, parentId);
            foreach (string entry in Directory.EnumerateFileSystemEntries(path))
                await UploadPath(entry, folder.Id, new List<DriveFileEntity>());
            return;
        }
        using Stream stream = File.OpenRead(path);
        await DriveClient.CreateFileAsync(stream, name, parentId);
    }

    /// <summary>The drive's top folder: a local folder drive keeps its path in the token.</summary>
    private string RootId() => AccessToken?.Provider == "Desktop" ? AccessToken.AccessToken : "root";
}

/// <summary>
/// Counts what an upload of the given paths sends: each file, and each folder with all it holds.
/// </summary>
public static class PathEntryCounter
{
    public static int CountEntries(string[] paths)
    {
        return paths.Sum(path => Directory.Exists(path)
            ? 1 + Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories).Count()
            : 1);
    }
}

/// <summary>
/// Runs a drive action between the busy markers, so the spinner shows while it runs.
/// </summary>
public static class ScopedTaskExtensions
{
    public static async Task RunScopedAsync(IMessageBus messageBus, Func<Task> action)
    {
        messageBus.Publish(new BusyStarted());
        try
        {
            await action();
        }
        finally
        {
            messageBus.Publish(new BusyEnded());
        }
    }
}
