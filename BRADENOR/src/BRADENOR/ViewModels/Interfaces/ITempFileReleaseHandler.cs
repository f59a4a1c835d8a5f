/*
 * Declares an async update of a file at a path, given its drive file entity, public keys, remote
 * AES entries and an Action.
 */
using BrireBex.Core.Entity;
using Avalonia.Controls;
using System;
using System.Threading.Tasks;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface ITempFileReleaseHandler
    {
        Task Update(string path, DriveFileEntity file, PublicKey[] pubKeys, RemoteAesEntry[] remoteAesEntries, Action value);
    }
}
