using System.Text.Json;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;

namespace BrireBex.Core.Client;

/// <summary>
/// Provider-neutral operations. Overloads that take a DriveFileEntity forward to the id-based
/// forms.
/// </summary>
public interface IDriveClient
{
    public string DriveTypeName { get; }
    public Task<FileDeletionStatus> DeleteFileAsync(string fileId);
    public Task<List<DriveFileEntity>> GetDriveDatasAsync();
    public Task<Stream> GetFileContentAsync(string fileId);
    public Task<Stream> GetFileContentAsync(DriveFileEntity fileId);
    public Task<DriveFileEntity> CreateFileAsync(Stream file, string fileName, string parentId,
        Func<Stream, Stream> streamContentWriter = null);

    /// <param name="file">Le contenu du fichier</param>
    /// <param name="fileName">Le nouveau nom du fichier</param>
    /// <param name="fileId">Id du fichier à MAJ</param>
    /// <param name="parentRefDriveId">Etant donné qu'un drive client peut en superviser plusieurs, il est parfois nécessaire de donner l'id du drive sur lequel le fichier se trouve pour cibler l'appel API.</param>
    /// <param name="streamContentWriter"> Normalement mis à null pour une utilisation par défaut. Fonction qui permet de gérer le corps de la requête. Est utilisé par la méthode updateFileAsync du requestor. En temps normal, il corrrespond à copier le contenu du stream file en entier. Pour des fichiers particuliers comme Opendocument (ods, odt ... ) ou Microsoft office 365 (xlsx ...) Il s'agit plutôt de copier le contenu du fichier interne du même nom au sein de l'archive. </param>
    public Task<DriveFileEntity> UpdateFileAsync(Stream file, string fileName, string? fileId,
        string? parentRefDriveId = null, Func<Stream, Stream> streamContentWriter = null);
    /// <summary>
    /// Uses the entity's Name and Id for the update.
    /// </summary>
    public Task<DriveFileEntity> UpdateFileAsync(Stream file, DriveFileEntity fileEntity, string? parentRefDriveId = null, Func<Stream, Stream> streamContentWriter = null);
        
    public Task<FileRenameStatus> RenameFileAsync(string fileName, string fileId);
    public Task<FileRenameStatus> RenameFileAsync(DriveFileEntity fileEntity);
    public Task<FileDeletionStatus> DeleteFileAsync(DriveFileEntity fileEntity);
    public Task<List<DriveFileEntity>> GetDriveFolderAsync(string id, string? referenceDriveId = null);
    public Task<List<DriveFileEntity>> GetDriveFolderAsync(DriveFileEntity fileEntity);
    public Task<DriveFileEntity> CreateDriveFolderAsync(string folderName, string parentId);
    /// <summary>
    /// Uses the token supplied instead of the one held by the token manager.
    /// </summary>
    public Task<ConnectionEntity> GetUserInformationsWithStockedToken(AccessTokenEntity accessToken);
    public Task<ConnectionEntity> GetUserInformationsAsync();
    public Task<bool> LogoutUserAsync();
    /// <summary>
    /// Stores the token through the token manager and returns what the manager returns.
    /// </summary>
    public Task<AccessTokenEntity> SetAccessToken(AccessTokenEntity accessToken);
    public Task ShareFileAsync(DriveFileEntity fileEntity, string destEmail , bool isWriter);
    public Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity fileEntity);
    public Task<string?> GetUserPermissionEmail(DriveFileEntity fileEntity, string permissionId);
    public Task RevokeFileAccessAsync(DriveFileEntity fileEntity, string permissionId);
    public Task<DriveFileEntity> MoveFileAsync(DriveFileEntity fileEntity, string newParentId);
    public Task UpdateFilePermissionAsync(DriveFileEntity fileEntity, string permissionId, bool isWriter);
}

/// <summary>
/// The client of one drive type.
/// </summary>
public interface IDriveClient<T> : IDriveClient where T : IDriveType
{
}
