/*
 * Base for one cloud drive provider, selected by the type parameter T. Each public operation asks
 * the subclass for an HttpRequestMessage through a matching abstract GenerateRequest hook, sends
 * it with the shared HttpClient, checks the status and hands the body to an injected mapper.
 * Folder listings pass through two mappers: driveFileEntityMapper turns the JSON into flat
 * entities, then the childrens mapper nests them by ParentId. Failures mostly become a plain
 * Exception carrying the status code, but delete and rename report status enums and logout returns
 * a bool. Site, space and other-drive calls default to NotSupportedException for providers without
 * them.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Enumeration;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using BrireBex.Core.Factory;
using System.Net;

namespace BrireBex.Core.Requestor
{
    public abstract class DriveRequestor<T> : IDriveRequestor<T>
        where T : IDriveType
    {
        /// <summary>
        /// Shared by every call; this class only sends through it and never disposes it.
        /// </summary>
        protected HttpClient _client;
        protected IDriveFileEntityMapper<T> driveFileEntityMapper;
        protected IConnectionMapper<T> connectionEntityMapper;
        protected IDriveFileEntityChildrensMapper driveFileEntityChildrensMapper;
        protected IFilePermissionEntityMapper filePermissionEntityMapper;

        protected HttpRequestMessageFactory httpFactory;

        /// <summary>
        /// Wires up the injected mappers and client and creates httpFactory, which is protected so
        /// subclass GenerateRequest hooks can build their messages with it.
        /// </summary>
        public DriveRequestor(
            IDriveFileEntityMapper<T> driveFileEntityMapper,
            IFilePermissionEntityMapper<T> filePermissionEntityMapper,
            IDriveFileEntityChildrensMapper driveFileEntityChildrensMapper,
            IConnectionMapper<T> connectionEntityMapper,
            HttpClient client)
        {
            _client = client;
            this.connectionEntityMapper = connectionEntityMapper;
            this.driveFileEntityMapper = driveFileEntityMapper;
            this.driveFileEntityChildrensMapper = driveFileEntityChildrensMapper;
            this.filePermissionEntityMapper = filePermissionEntityMapper;

            httpFactory = new HttpRequestMessageFactory();
        }

        /// <summary>
        /// Left wholly to the subclass, which returns the drive's items as DriveFileEntity objects;
        /// its request hook also takes an explicit uri.
        /// </summary>
        public abstract Task<List<DriveFileEntity>> GetDriveDatasAsync(string accessToken);

        protected abstract HttpRequestMessage GenerateRequestForDriveDatas(string accessToken, string uri);

        /// <summary>
        /// Lists one folder. The id and the optional referenceDriveId go to
        /// GenerateRequestForDriveFolder, and the reply is mapped flat and then nested. Items whose
        /// parent is not in the reply stay top-level, so a folder's direct items come back at the
        /// top, with subfolder contents attached only if the reply includes them.
        /// </summary>
        public virtual async Task<List<DriveFileEntity>> GetDriveFolderAsync(string accessToken, string id, string? referenceDriveId = null)
        {
            HttpRequestMessage request = GenerateRequestForDriveFolder(accessToken, id, referenceDriveId);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot get folder content. Error : " + response.StatusCode.ToString());

            // Only a success reply reaches the mappers as a listing.
            string result = await response.Content.ReadAsStringAsync();

            return driveFileEntityChildrensMapper.MapMultiple(driveFileEntityMapper.MapMultiple(result));
        }

        protected abstract HttpRequestMessage GenerateRequestForFileContent(string accessToken, string fileId, string? remoteItemid = null, string? parentReferenceDriveId = null);
        /// <summary>
        /// Requests the raw bytes of a file; remoteItemid and parentReferenceDriveId pass to the
        /// hook unchanged. ResponseHeadersRead returns as soon as the headers arrive, so the body
        /// is not buffered in memory and the returned stream reads from the live response. The
        /// caller owns the stream and should dispose it.
        /// </summary>
        public virtual async Task<Stream> GetFileContentAsync(string accessToken, string fileId, string? remoteItemid = null, string? parentReferenceDriveId = null)
        {
            HttpRequestMessage request = GenerateRequestForFileContent(accessToken, fileId, remoteItemid, parentReferenceDriveId);
            HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot get file content. Error : " + response.StatusCode.ToString());

            return await response.Content.ReadAsStreamAsync();
        }

        protected abstract HttpRequestMessage GenerateRequestForDelete(string accessToken, string fileId);
        /// <summary>
        /// Reports the outcome as a FileDeletionStatus instead of throwing on HTTP status.
        /// Forbidden and NotFound are tested first and both map to NoAccess. Any other 2xx status
        /// is Ok, and anything else, such as 500, is Error. Network failures from SendAsync still
        /// throw.
        /// </summary>
        public virtual async Task<FileDeletionStatus> DeleteFileAsync(string accessToken, string fileId)
        {
            HttpRequestMessage request = GenerateRequestForDelete(accessToken, fileId);
            HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.NotFound)
                return FileDeletionStatus.NoAccess;

            if (response.IsSuccessStatusCode)
                return FileDeletionStatus.Ok;

            return FileDeletionStatus.Error;
        }

        protected abstract HttpRequestMessage GenerateRequestForCreate(string accessToken, Stream file, string fileName, string parentId, Func<Stream, Stream>? streamContentWriter = null);
        /// <summary>
        /// Uploads a new file under parentId; streamContentWriter is only passed through to
        /// GenerateRequestForCreate. The JSON for the created item is mapped to a DriveFileEntity.
        /// </summary>
        public virtual async Task<DriveFileEntity> CreateFileAsync(string accessToken, Stream file, string fileName, string parentId, Func<Stream, Stream>? streamContentWriter = null)
        {
            HttpRequestMessage request = GenerateRequestForCreate(accessToken, file, fileName, parentId, streamContentWriter);

            HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot create the file. Error : " + response.StatusCode.ToString());

            // Only a success body is handed to MapSingle.
            string result = await response.Content.ReadAsStringAsync();

            return driveFileEntityMapper.MapSingle(result);

        }

        protected abstract HttpRequestMessage GenerateRequestForCreateDriveFolder(string accessToken, string folderName, string parentId);
        /// <summary>
        /// Unlike CreateFileAsync, this method does not check the status: the reply body, whether
        /// success or error, is handed to MapSingle.
        /// </summary>
        public virtual async Task<DriveFileEntity> CreateDriveFolderAsync(string accessToken, string folderName, string parentId)
        {
            HttpRequestMessage request = GenerateRequestForCreateDriveFolder(accessToken, folderName, parentId);

            HttpResponseMessage response = await _client.SendAsync(request);

            string result = await response.Content.ReadAsStringAsync();

            return driveFileEntityMapper.MapSingle(result);

        }

        protected abstract HttpRequestMessage GenerateRequestForUpdate(string accessToken, Stream file, string fileName, string fileId, string? parentRefDriveId = null, Func<Stream, Stream>? streamContentWriter = null);
        /// <summary>
        /// The body is read before the status check so the exception text can include the
        /// provider's error reply, for example "Cannot update the file. Error : BadRequest"
        /// followed by that body. fileId and parentRefDriveId default to null and pass to the hook
        /// as given.
        /// </summary>
        public virtual async Task<DriveFileEntity> UpdateFileAsync(string accessToken, Stream file, string fileName, string fileId = null, string? parentRefDriveId = null, Func<Stream, Stream>? streamContentWriter = null)
        {
            HttpRequestMessage request = GenerateRequestForUpdate(accessToken, file, fileName, fileId, parentRefDriveId, streamContentWriter);

            HttpResponseMessage response = await _client.SendAsync(request);

            string result = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot update the file. Error : " + response.StatusCode.ToString() + " " + result);

            return driveFileEntityMapper.MapSingle(result);
        }



        /// <summary>
        /// Hook for GetDriveFolderAsync; referenceDriveId stays null unless the caller supplied
        /// one.
        /// </summary>
        protected abstract HttpRequestMessage GenerateRequestForDriveFolder(string accessToken, string id, string? referenceDriveId = null);


        //toolkits
        protected abstract HttpRequestMessage GenerateRequestForUserInformations(AccessTokenEntity accessToken);
        /// <summary>
        /// Takes the full AccessTokenEntity so the hook can use its provider-specific fields, such
        /// as AccountId or Uid. The reply goes to connectionEntityMapper without a status check.
        /// </summary>
        public virtual async Task<ConnectionEntity> GetUserInformationsAsync(AccessTokenEntity accessToken)
        {
            HttpRequestMessage request = GenerateRequestForUserInformations(accessToken);
            HttpResponseMessage response = await _client.SendAsync(request);

            string result = await response.Content.ReadAsStringAsync();

            return connectionEntityMapper.MapSingle(result);
        }

        protected abstract HttpRequestMessage GenerateRequestForLogoutUser(string accessToken);
        /// <summary>
        /// Returns whether the logout call succeeded instead of throwing on HTTP status.
        /// </summary>
        public virtual async Task<bool> LogoutUserAsync(string accessToken)
        {
            HttpRequestMessage request = GenerateRequestForLogoutUser(accessToken);
            HttpResponseMessage response = await _client.SendAsync(request);

            return response.IsSuccessStatusCode;
        }

        protected abstract HttpRequestMessage GenerateRequestToShareDocument(DriveFileEntity fileEntity, string destEmail, AccessTokenEntity accessToken, bool isWriter);
        /// <summary>
        /// Not virtual, so providers shape sharing only through GenerateRequestToShareDocument,
        /// which receives isWriter; any non-success status throws.
        /// </summary>
        public async Task ShareDocumentAsync(DriveFileEntity fileEntity, string destEmail, AccessTokenEntity accesToken, bool isWriter)
        {
            HttpRequestMessage request = GenerateRequestToShareDocument(fileEntity, destEmail, accesToken, isWriter);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot share the document with this contact. Error : " + response.StatusCode.ToString());

        }

        protected abstract HttpRequestMessage GenerateRequestToGetPermissions(DriveFileEntity fileEntity, AccessTokenEntity accessToken);
        /// <summary>
        /// The permission mapper is fetched only after the status check, through
        /// GetFilePermissionEntityMapper, so a subclass can choose a different mapper for each
        /// token.
        /// </summary>
        public virtual async Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity fileEntity, AccessTokenEntity accessToken)
        {
            HttpRequestMessage request = GenerateRequestToGetPermissions(fileEntity, accessToken);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot get file permissions. Error : " + response.StatusCode.ToString());

            IFilePermissionEntityMapper fileEntityMapper = GetFilePermissionEntityMapper(accessToken);
            string result = await response.Content.ReadAsStringAsync();

            return fileEntityMapper.MapMultiple(result);
        }

        /// <summary>
        /// The default ignores the token and returns the injected mapper. Overriding it lets one
        /// requestor parse permissions differently per token, for instance per Provider.
        /// </summary>
        protected virtual IFilePermissionEntityMapper GetFilePermissionEntityMapper(AccessTokenEntity tokenEntity)
        {
            return filePermissionEntityMapper;
        }

        protected abstract HttpRequestMessage GenerateRequestToGetUserPermissionEmail(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken);
        /// <summary>
        /// Returns the response body text exactly as received, with no mapping; where the email
        /// appears in it depends on the provider.
        /// </summary>
        public virtual async Task<string> GetUserPermissionEmail(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken)
        {
            HttpRequestMessage request = GenerateRequestToGetUserPermissionEmail(fileEntity, permissionId, accessToken);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot get file content. Error : " + response.StatusCode.ToString());

            return await response.Content.ReadAsStringAsync();
        }

        protected abstract HttpRequestMessage GenerateRequestToRevokeFileAccess(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken);
        /// <summary>
        /// Not virtual: providers customize revocation only through its hook, and any non-success
        /// status throws.
        /// </summary>
        public async Task RevokeFileAccessAsync(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken)
        {
            HttpRequestMessage request = GenerateRequestToRevokeFileAccess(fileEntity, permissionId, accessToken);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot revoke file permissions. Error : " + response.StatusCode.ToString());

        }

        protected abstract HttpRequestMessage GenerateRequestForRename(string accessToken, string filename, string fileId);
        /// <summary>
        /// Uses the same status mapping as DeleteFileAsync: Forbidden or NotFound gives NoAccess,
        /// any other 2xx gives Ok and anything else gives Error, with no exception for HTTP status.
        /// </summary>
        public virtual async Task<FileRenameStatus> RenameFileAsync(string accessToken, string fileName, string fileId)
        {
            HttpRequestMessage request = GenerateRequestForRename(accessToken, fileName, fileId);
            HttpResponseMessage response = await _client.SendAsync(request);


            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.NotFound)
                return FileRenameStatus.NoAccess;

            if (response.IsSuccessStatusCode)
                return FileRenameStatus.Ok;

            return FileRenameStatus.Error;

        }

        protected abstract HttpRequestMessage GenerateRequestForMove(DriveFileEntity fileEntity, string newParentId, AccessTokenEntity accessToken);
        /// <summary>
        /// Returns a new entity mapped from the reply; the fileEntity passed in is not updated
        /// here.
        /// </summary>
        public virtual async Task<DriveFileEntity> MoveFileAsync(DriveFileEntity fileEntity, string newParentId, AccessTokenEntity accessToken)
        {

            HttpRequestMessage request = GenerateRequestForMove(fileEntity, newParentId, accessToken);

            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot move the file. Error: " + response.StatusCode.ToString());

            string result = await response.Content.ReadAsStringAsync();
            return driveFileEntityMapper.MapSingle(result);
        }

        protected abstract HttpRequestMessage generateRequestToUpdatePermission(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken, bool isWriter);
        /// <summary>
        /// Not virtual; isWriter reaches generateRequestToUpdatePermission unchanged, and any
        /// non-success status throws.
        /// </summary>
        public async Task UpdateFilePermission(DriveFileEntity fileEntity, string permissionId, AccessTokenEntity accessToken, bool isWriter)
        {
            HttpRequestMessage request = generateRequestToUpdatePermission(fileEntity, permissionId, accessToken, isWriter);
            HttpResponseMessage response = await _client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Cannot update file permissions. Error : " + response.StatusCode.ToString());

        }

        // Método padrão para não quebrar drives que não possuem mídias.
        public virtual Task<List<DriveSiteEntity>> GetDriveSitesAsync(string accessToken)
            => throw new NotSupportedException("This drive doesn't support drive spaces");

        /// <summary>
        /// These defaults are not async, so NotSupportedException is thrown at the call itself
        /// rather than stored in a returned Task.
        /// </summary>
        public virtual Task<List<DriveSiteEntity>> SearchDriveSitesAsync(string accessToken, string query)
            => throw new NotSupportedException("This drive doesn't support drive spaces");

        public virtual Task<List<DriveSpaceEntity>> GetSiteDriveSpacesAsync(string accessToken, DriveSiteEntity site)
            => throw new NotSupportedException("This drive doesn't support drive spaces");

        /// <summary>
        /// Only a null driveId, meaning the personal drive, returns this. Any other value, even an
        /// empty string, throws unless a subclass overrides ForDrive.
        /// </summary>
        public virtual IDriveRequestor<T> ForDrive(string driveId)
        {
            if (driveId == null) return this;
            throw new NotSupportedException("This drive doesn't support other drives than the personal one");
        }
    }
}
