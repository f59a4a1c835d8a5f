/*
 * Base class for a client of one drive type. Each drive operation first asks the injected token
 * manager for the current token, then calls the requestor the subclass returns from
 * GetDriverRequestor, and returns that result unchanged. Subclasses supply only the drive name,
 * the requestor and logout. Overloads that take a DriveFileEntity pick fields from it and forward
 * them to the id-based overloads or to the requestor. File and folder calls pass only the token
 * string. User-information, sharing, permission and move calls pass the whole token entity.
 */
using System.Text.Json;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using BrireBex.Core.Requestor;
using BrireBex.Core.TokenManager;

namespace BrireBex.Core.Client;

public abstract class DriveClient<T> : IDriveClient<T> where T : IDriveType
{
    /// <summary>
    /// Token manager shared by every operation; all reads go through GetAccessTokenManager.
    /// </summary>
    protected IAccessTokenManager<T> _tokenManager;

    public DriveClient(IAccessTokenManager<T> tokenManager)
    {
        _tokenManager = tokenManager;
    }

    public abstract string DriveTypeName { get; }
    
    /// <summary>
    /// Called once per operation, after the token has been fetched; the subclass decides whether it
    /// returns a new or a shared requestor.
    /// </summary>
    protected abstract IDriveRequestor<T> GetDriverRequestor();
    public abstract Task<bool> LogoutUserAsync();

    protected IAccessTokenManager<T> GetAccessTokenManager()
    {
        return _tokenManager;
    }

    /// <summary>
    /// Stores the token through the manager and returns whatever entity the manager hands back.
    /// </summary>
    public async Task<AccessTokenEntity> SetAccessToken(AccessTokenEntity accessToken)
    {
        return await GetAccessTokenManager().SetAccessToken(accessToken);
    }
    
    public async Task<List<DriveFileEntity>> GetDriveDatasAsync()
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetDriveDatasAsync(authTokenEntity.AccessToken);
    }

    public async Task<Stream> GetFileContentAsync(string fileId)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetFileContentAsync(authTokenEntity.AccessToken, fileId);
    }

    public async Task<Stream> GetFileContentAsync(DriveFileEntity fileEntity)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        // Unlike the id-only overload, this one also forwards the entity's RemoteItemId and
        // ParentReferenceDriveId to the requestor.
        return await GetDriverRequestor().GetFileContentAsync(
            authTokenEntity.AccessToken,
            fileEntity.Id,
            fileEntity.RemoteItemId,
            fileEntity.ParentReferenceDriveId);
    }

    public async Task<FileDeletionStatus> DeleteFileAsync(string fileId)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().DeleteFileAsync(authTokenEntity.AccessToken, fileId);
    }

    /// <summary>
    /// Only the entity's Id is used; its other fields play no part in the deletion.
    /// </summary>
    public async Task<FileDeletionStatus> DeleteFileAsync(DriveFileEntity fileEntity)
    {
        return await DeleteFileAsync(fileEntity.Id);
    }

    /// <summary>
    /// When streamContentWriter is left null, it is passed on as null, and the requestor decides
    /// how to write the body.
    /// </summary>
    public async Task<DriveFileEntity> CreateFileAsync(Stream file, string fileName, string parentId,
        Func<Stream, Stream> streamContentWriter = null)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().CreateFileAsync(authTokenEntity.AccessToken, file, fileName, parentId, streamContentWriter);
    }

    /// <summary>
    /// fileId and parentRefDriveId may stay null; they are forwarded unchanged.
    /// </summary>
    public async Task<DriveFileEntity> UpdateFileAsync(
        Stream file, 
        string fileName,
        string? fileId = null, 
        string? parentRefDriveId = null,
        Func<Stream, Stream> streamContentWriter = null)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().UpdateFileAsync(
            authTokenEntity.AccessToken, 
            file, 
            fileName, 
            fileId, 
            parentRefDriveId, 
            streamContentWriter);
    }

    /// <summary>
    /// Takes the name and id from the entity, but parentRefDriveId comes from the caller rather
    /// than from the entity's ParentReferenceDriveId.
    /// </summary>
    public async Task<DriveFileEntity> UpdateFileAsync(Stream file, DriveFileEntity fileEntity, string? parentRefDriveId = null, Func<Stream, Stream> streamContentWriter = null)
    {
        return await UpdateFileAsync(
            file, 
            fileEntity.Name, 
            fileEntity.Id, 
            parentRefDriveId: parentRefDriveId,
            streamContentWriter: streamContentWriter);
    }

    public async Task<FileRenameStatus> RenameFileAsync(string fileName, string fileId)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().RenameFileAsync(authTokenEntity.AccessToken, fileName, fileId);
    }

    /// <summary>
    /// Not marked async; it returns the task of the string-based overload directly.
    /// </summary>
    public Task<FileRenameStatus> RenameFileAsync(DriveFileEntity fileEntity)
    {
        return RenameFileAsync(fileEntity.Name, fileEntity.Id);
    }

    public async Task<List<DriveFileEntity>> GetDriveFolderAsync(string id, string? referenceDriveId = null)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetDriveFolderAsync(authTokenEntity.AccessToken, id, referenceDriveId);
    }

    public async Task<DriveFileEntity> CreateDriveFolderAsync(string folderName, string parentId)
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().CreateDriveFolderAsync(authTokenEntity.AccessToken, folderName, parentId);
    }

    /// <summary>
    /// Forwards only Id, so referenceDriveId stays null even when the entity carries a
    /// ParentReferenceDriveId.
    /// </summary>
    public async Task<List<DriveFileEntity>> GetDriveFolderAsync(DriveFileEntity fileEntity)
    {
        return await GetDriveFolderAsync(fileEntity.Id);
    }
    
    public async Task<ConnectionEntity> GetUserInformationsAsync()
    {
        AccessTokenEntity? authTokenEntity = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetUserInformationsAsync(authTokenEntity);
    }

    /// <summary>
    /// Skips the token manager and hands the caller's token straight to the requestor, so a token
    /// that has not been set can still be used.
    /// </summary>
    public async Task<ConnectionEntity> GetUserInformationsWithStockedToken(AccessTokenEntity accessToken)
    {
        return await GetDriverRequestor().GetUserInformationsAsync(accessToken);
    }

    public async Task ShareFileAsync(DriveFileEntity fileEntity, string destEmail, bool isWriter)
    {
        // From here on the requestor receives the full AccessTokenEntity instead of its
        // AccessToken string.
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        await GetDriverRequestor().ShareDocumentAsync(fileEntity, destEmail, accessToken,isWriter);
    }

    public async Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity fileEntity)
    {
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetPermissionsAsync(fileEntity,accessToken);
    }

    public async Task<string?> GetUserPermissionEmail(DriveFileEntity fileEntity, string permissionId)
    {
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().GetUserPermissionEmail(fileEntity, permissionId, accessToken);
    }


    public async Task RevokeFileAccessAsync(DriveFileEntity fileEntity, string permissionId)
    {
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        await GetDriverRequestor().RevokeFileAccessAsync(fileEntity, permissionId, accessToken);
    }

    public async Task<DriveFileEntity> MoveFileAsync(DriveFileEntity fileEntity, string newParentId)
    {
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        return await GetDriverRequestor().MoveFileAsync(fileEntity, newParentId, accessToken);
    }
    public async Task UpdateFilePermissionAsync(DriveFileEntity fileEntity, string permissionId, bool isWriter)
    {
        var accessToken = await GetAccessTokenManager().GetAccessToken();
        await GetDriverRequestor().UpdateFilePermission(fileEntity, permissionId, accessToken, isWriter);
    }
}
