using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;

namespace BrireBex.Core.Requestor;

/// <summary>
/// Raw API calls for one drive type. Most take the bare token string, while the share and
/// permission calls take the whole entity.
/// </summary>
public interface IDriveRequestor<T> where T : IDriveType
{
    Task<List<DriveFileEntity>> GetDriveDatasAsync(string accessToken);
    /// <summary>
    /// remoteItemid and parentReferenceDriveId are optional and pick out items held on another
    /// drive.
    /// </summary>
    Task<Stream> GetFileContentAsync(string accessToken, string fileId, string? remoteItemid = null,
        string? parentReferenceDriveId = null);

    Task<FileDeletionStatus> DeleteFileAsync(string accessToken, string fileId);

    Task<DriveFileEntity> CreateFileAsync(string accessToken, Stream file, string fileName, string parentId,
        Func<Stream, Stream> streamContentWriter = null);

    /// <param name="accessToken">Le token d'authentification</param>
    /// <param name="file"> Le contenu du fichier</param>
    /// <param name="fileName">Le nouveau nom du fichier</param>
    /// <param name="fileId">Id du fichier à MAJ</param>
    /// <param name="parentRefDriveId">Etant donné qu'un drive client peut en superviser plusieurs, il est parfois nécessaire de donner l'id du drive sur lequel le fichier se trouve pour cibler l'appel API.</param>
    /// <param name="streamContentWriter"> Normalement mis à null pour une utilisation par défaut. Fonction qui permet de gérer le corps de la requête. Est utilisé par la méthode updateFileAsync du requestor. En temps normal, il corrrespond à copier le contenu du stream file en entier. Pour des fichiers particuliers comme Opendocument (ods, odt ... ) ou Microsoft office 365 (xlsx ...) Il s'agit plutôt de copier le contenu du fichier interne du même nom au sein de l'archive. </param>
    Task<DriveFileEntity> UpdateFileAsync(string accessToken, Stream file, string fileName, string fileId, string parentRefDriveId,
        Func<Stream, Stream> streamContentWriter = null);

    /// <param name="accessToken">Le token d'authentification</param>
    /// <param name="fileName">Le nouveau nom de fichier</param>
    /// <param name="fileId">Id du fichier à renommer</param>
    /// <returns> Le statut du renommage </returns>
    Task<FileRenameStatus> RenameFileAsync(string accessToken, string fileName, string fileId);
    
    public Task<List<DriveFileEntity>> GetDriveFolderAsync(string accessToken, string id, string? referenceDriveId = null);
    public Task<DriveFileEntity> CreateDriveFolderAsync(string accessToken, string folderName, string parentId);
    /// <summary>
    /// Takes the whole token entity, not the string.
    /// </summary>
    public Task<ConnectionEntity> GetUserInformationsAsync(AccessTokenEntity accessTokenEntity);
    public Task<bool> LogoutUserAsync(string accessToken);
    public Task ShareDocumentAsync(DriveFileEntity fileEntity, string destEmail, AccessTokenEntity accessToken, bool isWriter);
    public Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity fileEntity, AccessTokenEntity accessToken);
    /// <summary>
    /// Not nullable here, while IDriveClient declares string? for the same call.
    /// </summary>
    public Task<string> GetUserPermissionEmail(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken);
    public Task RevokeFileAccessAsync(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken);
    public Task<DriveFileEntity> MoveFileAsync(DriveFileEntity fileEntity, string newParentId, AccessTokenEntity accessToken);
    public Task UpdateFilePermission(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken, bool isWriter);
    
    /// <summary>
    /// Returns a requestor aimed at the given drive id.
    /// </summary>
    IDriveRequestor<T> ForDrive(string driveId);
    Task<List<DriveSiteEntity>> GetDriveSitesAsync(string accessToken);
    Task<List<DriveSiteEntity>> SearchDriveSitesAsync(string accessToken, string query);
    Task<List<DriveSpaceEntity>> GetSiteDriveSpacesAsync(string accessToken, DriveSiteEntity site);
}
