/*
 * Implements a drive client over the local file system, where every file or folder id is its full
 * path and the "access token" is the root directory path kept in _driveClientInfo. SetAccessToken
 * must run before GetDriveDatasAsync, GetUserInformationsAsync or CreateFileAsync with a null
 * path, since those read that root. Each operation works synchronously on System.IO and wraps its
 * result in a completed Task. Listings are serialized to a JSON array of paths and handed to
 * DriveFileEntityMapper, which builds the entities. Sharing and most permission calls throw
 * NotSupportedException, and GetPermissionsAsync returns an empty list.
 */
using Microsoft.Extensions.Logging;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;
using BrireBex.Core.Utils;
using Text;

namespace Drive
{
    /// <summary>
    /// Subclasses supply where the root path comes from and which directory stages updates.
    /// </summary>
    public abstract class DriveClientBase : IDriveClient<ILocalDriveType> {

        /// <summary>
        /// Root directory path, null until SetAccessToken assigns it; it also serves as the access
        /// token, the account id and the login.
        /// </summary>
        private string? _driveClientInfo { get; set; }
        /// <summary>
        /// Turns single paths or JSON path lists into DriveFileEntity objects by checking the disk.
        /// </summary>
        private DriveFileEntityMapper _mapper;
        private ILogger<DriveClientBase> _logger;

        public string DriveTypeName => Strings.GetProviderName();

        public abstract Task<string> GetAccessTokenAsync();
        /// <summary>
        /// Directory where UpdateFileAsync stages replacement content before swapping it in.
        /// </summary>
        protected abstract string GetTempDirectory();

        public DriveClientBase(ILogger<DriveClientBase> logger)
        {
            _mapper = new(null!);
            _logger = logger;
        }

        public Task<DriveFileEntity> CreateDriveFolderAsync(string name, string path)
        {
            // CreateDirectory also creates missing parents and does nothing if the folder exists,
            // so repeating the call returns the same entity instead of failing.
            DirectoryInfo info = Directory.CreateDirectory(Path.Combine(path, name));
            return Task.FromResult(_mapper.MapSingle(info.FullName));
        }

        /// <summary>
        /// Without a modification function the file stream is written directly; otherwise writes go
        /// through the stream the function returns, and callers dispose only that returned stream.
        /// </summary>
        private Stream ApplyFileStreamModification(Stream baseStream, Func<Stream, Stream>? streamModificationAsync = null)
        {
            if (streamModificationAsync == null)
                return baseStream;
            return streamModificationAsync(baseStream);
        }

        public Task<DriveFileEntity> CreateFileAsync(Stream stream, string fileName, string? path, Func<Stream, Stream>? streamModificationAsync = null)
        {
            // With no path given, the file is placed in the root directory; if SetAccessToken has
            // not run, the root is null and Path.Combine throws.
            if (path == null)
                path = _driveClientInfo;

            // Only the last segment of fileName is kept, so "a/b/report.txt" under path "C:\root"
            // becomes "C:\root\report.txt"; File.Create overwrites any existing file of that name.
            path = Path.Combine(path!, Path.GetFileName(fileName));
            // Disposing the stream here flushes the copied content before the mapper reads the
            // file's size.
            using (Stream fileDestination = ApplyFileStreamModification(File.Create(path), streamModificationAsync))
                stream.CopyTo(fileDestination);

            return Task.FromResult(_mapper.MapSingle(path));
        }

        public Task<FileDeletionStatus> DeleteFileAsync(string fileId)
        {
            try
            {
                // The id is checked both as a file and as a directory, and directories are removed
                // recursively. A path that doesn't exist still reports Ok, and any exception, such
                // as access denied, becomes Error instead of propagating.
                if (File.Exists(fileId))
                    File.Delete(fileId);
                if (Directory.Exists(fileId))
                    Directory.Delete(fileId, true);

                return Task.FromResult(FileDeletionStatus.Ok);
            }
            catch
            {
                return Task.FromResult(FileDeletionStatus.Error);
            }
        }

        public Task<FileDeletionStatus> DeleteFileAsync(DriveFileEntity driveFile)
        {
            return DeleteFileAsync(driveFile.Id!);
        }

        private string GetDirectoryContent(string path)
        {
            // Only immediate children are listed, files first and then folders, as a JSON array of
            // full paths that MapMultiple parses back.
            string[] files = Directory.GetFiles(path, Strings.GetSearchPattern(), SearchOption.TopDirectoryOnly);
            string[] directories = Directory.GetDirectories(path, Strings.GetSearchPattern(), SearchOption.TopDirectoryOnly);
            return JsonSerializer.Serialize(files.Concat(directories));
        }

        public Task<List<DriveFileEntity>> GetDriveDatasAsync()
        {
            // Throws if SetAccessToken has not yet set the root.
            string rootContent = GetDirectoryContent(_driveClientInfo!);
            return Task.FromResult(_mapper.MapMultiple(rootContent));
        }

        public Task<List<DriveFileEntity>> GetDriveFolderAsync(string folderId, string? folderName = null)
        {
            // folderName is ignored; the folder id, a full path, alone selects what is listed.
            string directoryContent = GetDirectoryContent(folderId!);
            return Task.FromResult(_mapper.MapMultiple(directoryContent));
        }

        public Task<List<DriveFileEntity>> GetDriveFolderAsync(DriveFileEntity driveFolder)
        {
            return GetDriveFolderAsync(driveFolder.Id!);
        }

        public Task<Stream> GetFileContentAsync(string fileId)
        {
            // The caller owns the returned stream and must dispose it; a missing file throws at
            // this call.
            return Task.FromResult<Stream>(new FileStream(fileId, FileMode.Open, FileAccess.Read));
        }

        public Task<Stream> GetFileContentAsync(DriveFileEntity fileId)
        {
            return GetFileContentAsync(fileId.Id!);
        }

        public Task<FileRenameStatus> RenameFileAsync(string newFileName, string fileId)
        {
            // The new name replaces the last path segment, so id "C:\docs\a.txt" with name "b.txt"
            // moves to "C:\docs\b.txt"; a target that already exists makes the move throw.
            string directoryName = Path.Combine(Path.GetDirectoryName(fileId)!, newFileName);

            if (File.Exists(fileId))
                File.Move(fileId, directoryName);
            else if (Directory.Exists(fileId))
                Directory.Move(fileId, directoryName);

            return Task.FromResult(FileRenameStatus.Ok);
        }

        public Task<FileRenameStatus> RenameFileAsync(DriveFileEntity driveFile)
        {
            // The entity's Name is used as the new name and its Id as the current path.
            return RenameFileAsync(driveFile.Name!, driveFile.Id!);
        }

        public Task<DriveFileEntity> UpdateFileAsync(Stream stream, string fileName, string fileId, string? folderId = null, Func<Stream, Stream>? streamModificationAsync = null)
        {
            // New content goes to a randomly named file in the temp directory first, so the
            // original is untouched if copying fails.
            string tempFilePath = Path.Combine(GetTempDirectory(), StaticTools.RandomString(10));

            _logger.LogDebug(Strings.GetLogMessagePrefix() + tempFilePath + Strings.GetLogMessageSuffix() + fileName);

            using (FileStream fileUpdateSource = new FileStream(tempFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            using (Stream modificationProceder = ApplyFileStreamModification(fileUpdateSource, streamModificationAsync))
            {
                // The input stream is disposed here, so callers must not reuse it.
                stream.CopyTo(modificationProceder);
                stream.Dispose();
            }

            // A full garbage collection and finalizer run happen before the original is deleted
            // and the staged file is moved into its place.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // File.Delete does nothing for a missing file, so a nonexistent id is simply created
            // by the move; fileName and folderId don't affect where the content ends up.
            File.Delete(fileId!);
            File.Move(tempFilePath, fileId!);
            return Task.FromResult(_mapper.MapSingle(fileId!));
        }

        public Task<DriveFileEntity> UpdateFileAsync(Stream stream, DriveFileEntity file, string? folderId = null, Func<Stream, Stream>? streamModificationAsync = null)
        {
            return UpdateFileAsync(stream, file.Name!, file.Id!, folderId, streamModificationAsync);
        }

        /// <summary>
        /// A supplied token's AccessToken becomes the root path; otherwise the subclass's
        /// GetAccessTokenAsync provides it, and the returned entity reuses that root as access
        /// token and account id.
        /// </summary>
        public virtual async Task<AccessTokenEntity> SetAccessToken(AccessTokenEntity? proposedToken)
        {
            _driveClientInfo = proposedToken != null ? proposedToken.AccessToken : await GetAccessTokenAsync();

            return new AccessTokenEntity()
            {
                Provider = DriveTypeName,
                AccessToken = _driveClientInfo,
                RefreshToken = Strings.GetExtensionReplacement(),
                AccountId = _driveClientInfo
            };
        }

        public Task<ConnectionEntity> GetUserInformationsAsync()
        {
            return Task.FromResult(new ConnectionEntity()
            {
                Login = _driveClientInfo,
                Provider = DriveTypeName
            });
        }

        public Task RevokeFileAccessAsync(DriveFileEntity file, string email)
        {
            throw new NotSupportedException();
        }

        public Task<DriveFileEntity> MoveFileAsync(DriveFileEntity driveFileEntity, string folderId)
        {
            string originPath = driveFileEntity.Id!;
            // The item keeps its name and is placed directly inside folderId; a source that is
            // neither file nor folder raises FileNotFoundException with the path appended to the
            // message.
            string path = Path.Combine(folderId, Path.GetFileName(originPath));

            if (File.Exists(originPath))
                File.Move(originPath, path);
            else if (Directory.Exists(originPath))
                Directory.Move(originPath, path);
            else
                throw new FileNotFoundException(Strings.GetFileNotFoundMessage() + originPath);

            return Task.FromResult(_mapper.MapSingle(path));
        }

        public Task ShareFileAsync(DriveFileEntity file, string email, bool withCopy)
        {
            throw new NotSupportedException();
        }

        public Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity file)
        {
            // Local items carry no permission entries, so this list is always empty.
            return Task.FromResult(new List<FilePermissionEntity>());
        }

        public Task<ConnectionEntity> GetUserInformationsWithStockedToken(AccessTokenEntity token)
        {
            throw new NotSupportedException();
        }

        public Task<string> GetUserPermissionEmail(DriveFileEntity file, string permissionId)
        {
            throw new NotSupportedException();
        }

        public Task<bool> LogoutUserAsync()
        {
            // There is no session to end, so logout always reports success.
            return Task.FromResult(true);
        }

        public Task UpdateFilePermissionAsync(DriveFileEntity file, string email, bool isUserAdministrator)
        {
            throw new NotSupportedException();
        }
    }
}
