/*
 * Implements a drive requestor for a WebDAV-based drive. File and folder operations such as
 * create, move, delete, rename, list, upload and download go through a WebDAV IClient built on
 * each call from credentials that PageCacheExtensions.GetPathVerify parses out of the path or
 * access-token string. Sharing, permission listing, logout and share lookups are instead sent as
 * authorized HTTP requests through the injected HttpClient, all built by GenerateConnectedRequest.
 * WebDAV items are turned into drive entities by DriveFileMapper, and permission responses are
 * parsed by an XML permission mapper. Uploads are first staged in a temporary file under the
 * working folder fixed at construction, and the staged file's length is set as a custom property
 * before the upload.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using BrireBex.Core.Mapper;
using BrireBex.Core.Provider;
using BrireBex.Core.Requestor;
using BrireBex.Core.Utils;
using Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using WebDAVClient.Model;
using WebDAVClient;

namespace App.Caching
{
    /// <summary>
    /// TDriveType only satisfies the base class constraint; no member of it is read in this class.
    /// </summary>
    public class DriveClient2<TDriveType> : DriveRequestor<TDriveType> where TDriveType : IDriveType
    {
        /// <summary>
        /// Maps WebDAV Item results to drive entities in the create, move, list and upload paths.
        /// </summary>
        protected readonly DriveFileMapper FileEntityMapper;
        /// <summary>
        /// The same HttpClient handed to the base constructor, used here directly for the connected
        /// non-WebDAV requests.
        /// </summary>
        protected readonly HttpClient Client;

        /// <summary>
        /// Directory for staged upload files, resolved once in the constructor and shared by all
        /// uploads.
        /// </summary>
        private string _workingFolder;
        private Object _lockObject = new object();

        /// <summary>
        /// The base is given only the children mapper and the HttpClient; the other three base
        /// dependencies are passed as null.
        /// </summary>
        public DriveClient2(DriveFileMapper driveFileMapper, IDriveFileEntityChildrensMapper driveFileEntityChildrensMapper, HttpClient httpClient, IWorkingPathProvider workingPathProvider) : base(null, null, driveFileEntityChildrensMapper, null, httpClient)
        {
            this.FileEntityMapper = driveFileMapper;
            this.Client = httpClient;

            _workingFolder = workingPathProvider.GetTemporaryFolderPath();
        }

        /// <summary>
        /// Provider label reported by GetUserInformationsAsync; virtual so a subclass can report
        /// another name.
        /// </summary>
        protected virtual string GetProviderName()
        {
            return StringTable.GetString04();
        }

        /// <summary>
        /// Builds a new WebDAV client on every call: the path string is parsed into login name, app
        /// password and server, the first two become a NetworkCredential, and the base path is
        /// derived from the same credentials. Nothing is cached, so each public operation parses
        /// the path again.
        /// </summary>
        protected virtual IClient CreateClient(String path)
        {
            LoginCredentials pathVerify = PageCacheExtensions.GetPathVerify(path);
            IClient client = new Client(new NetworkCredential() { UserName = pathVerify.LoginName, Password = pathVerify.AppPassword });

            client.Server = pathVerify.Server;

            client.BasePath = PageCacheExtensions.getBasePath(pathVerify);

            return client;
        }

        public override async Task<DriveFileEntity> CreateDriveFolderAsync(string path, string folder, string parentId)
        {
            // Folder names may arrive HTML-encoded (for example "&amp;" for "&") and are decoded
            // before being used as the directory name.
            string normalizedFolder = HttpUtility.HtmlDecode(folder);

            IClient client = this.CreateClient(path);

            // A parentId equal to this table string is taken as the root marker and replaced by
            // the client's base path; a null parentId falls back to the base path in the CreateDir
            // call below.
            if (parentId != null && parentId == StringTable.GetString26())
            {
                parentId = client.BasePath;
            }

            bool result = await client.CreateDir(parentId ?? client.BasePath, normalizedFolder);

            if (result)
            {
                // On success the new folder is read back by its path so the returned entity
                // carries the server's metadata rather than just the requested name.
                string newPath = parentId + StringTable.GetStringAlt01() + normalizedFolder;

                DriveFileMapper driveFileEntityChildrensMapper = this.FileEntityMapper;
                Item item = await client.GetFolder(newPath);
                return driveFileEntityChildrensMapper.MapFile(item);
            }
            else
            {
                // A false result from CreateDir is reported as a generic exception, not as a
                // status value.
                throw new Exception(StringTable.GetStringAlt27());
            }
        }

        public override async Task<DriveFileEntity> MoveFileAsync(DriveFileEntity driveFile, string path, AccessTokenEntity accessToken)
        {
            // The destination keeps the item's own name: the Id is trimmed of slashes, split on
            // the separator string, and its last segment is appended to the target path; the final
            // Replace swaps one table string for the separator.
            string newPath = (path + StringTable.GetStringAlt01() + driveFile.Id.Trim('/').Split(StringTable.GetStringAlt01(), StringSplitOptions.None).Last())
                .Replace(StringTable.GetString34(), StringTable.GetStringAlt01());

            // Here the access token string carries the credentials that CreateClient parses, in
            // the same form as the path argument of the other methods.
            IClient client = this.CreateClient(accessToken.AccessToken);

            // Folders and files need different WebDAV calls. A folder goes through MoveFolder and
            // is read back with GetFolder; if that move returns false, control reaches the file
            // branch, which a folder skips because moved is reset to !IsFolder, so the method ends
            // in the exception.
            bool moved = driveFile.IsFolder;
            if (moved)
            {
                moved = await client.MoveFolder(driveFile.Id, newPath);
            }

            if (moved)
            {
                return this.FileEntityMapper.MapFile(await client.GetFolder(newPath));
            }

            // For a file, moved becomes true only here, and MoveFile then decides the outcome;
            // success is read back with GetFile.
            moved = !driveFile.IsFolder;
            if (moved)
            {
                moved = await client.MoveFile(driveFile.Id, newPath);
            }

            if (moved)
            {
                return this.FileEntityMapper.MapFile(await client.GetFile(newPath));
            }

            throw new Exception(StringTable.GetStringAlt27());
        }

        public override async Task<FileDeletionStatus> DeleteFileAsync(string path, string idFile)
        {
            // The value returned by DeleteFile is not inspected; Ok is returned whenever the call
            // completes without throwing.
            IClient client = this.CreateClient(path);
            await client.DeleteFile(idFile);
            return FileDeletionStatus.Ok;
        }

        /// <summary>
        /// Create file on drive 
        /// </summary>
        public override async Task<DriveFileEntity> CreateFileAsync(string path, Stream inputStream, string fileName, string parentId, Func<Stream, Stream> postProcessStream = null)
        {
            IClient client = this.CreateClient(path);

            try
            {
                // Keeps only the last segment after any backslash or slash, so
                // "dir\sub/report.pdf" becomes "report.pdf". A null fileName makes Split throw,
                // and the catch leaves it as it was.
                fileName = fileName.Split(new char[] { '\\', '/' }).Last();
            }
            catch (Exception) { }

            // A null parent uploads into the base path, which is then also the folder listed to
            // find the uploaded item.
            parentId = parentId ?? client.BasePath;

            // A random ten-character name inside the working folder holds the staged content.
            string tmpFile = Path.Combine(_workingFolder, StaticTools.RandomString(10));

            try
            {
                // The input is copied to disk in full and the write stream is closed before the
                // upload, so the upload reads a complete file whose length is known.
                using (var fs = new FileStream(tmpFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // With a post-processing wrapper, data is written through the wrapper over the
                    // file stream, so the stored bytes are the wrapper's output; the wrapper is
                    // disposed at the end of this block, before the file stream.
                    if (postProcessStream != null)
                    {
                        using var ss = postProcessStream(fs);
                        inputStream.CopyTo(ss);
                    }
                    else
                    {
                        inputStream.CopyTo(fs);
                    }
                }
            }
            catch(Exception)
            {
                try { System.IO.File.Delete(tmpFile); } catch (Exception) { }
                throw;
            }

            bool result = false;

            try
            {
                // The length is read only after the write stream has been closed, so it covers the
                // whole staged file.
                long length = new FileInfo(tmpFile).Length;

                using (var fileStream = new FileStream(tmpFile, FileMode.Open, FileAccess.Read))
                {
                    // The staged length is placed in a custom property dictionary and set on the
                    // client before Upload is called.
                    var customProperties = new Dictionary<string, string>();
                    customProperties.Add(StringTable.GetString28(), length.ToString() ?? StringTable.GetStringAlt09());
                    client.SetProperties(customProperties);

                    result = await client.Upload(parentId, fileStream, fileName);
                }
            }
            finally
            {
                // The staged file is removed whether the upload succeeded or threw; errors from
                // the deletion are ignored.
                try
                {
                    System.IO.File.Delete(tmpFile);
                }
                catch (Exception)
                {

                }
            }

            if (result == true)
            {
                // Depth 1 lists only the direct children of the parent folder.
                var itemInList = await client.ListAsync(parentId, depth: 1);
                if (itemInList != null)
                {
                    // The uploaded item is found by listing its parent and matching the
                    // raw or URL-decoded file name; First throws if no entry matches.
                    return this.FileEntityMapper.MapFile(itemInList.Where(x => x.DisplayName == fileName || x.DisplayName == HttpUtility.UrlDecode(fileName)).First());
                }
            }
            // Reached when Upload returned false or the parent listing came back null.
            throw new Exception(StringTable.GetStringAlt29());
        }

        /// <summary>
        /// Replace a file's content by uploading it again to its folder
        /// </summary>
        public override async Task<DriveFileEntity> UpdateFileAsync(string path, Stream inputStream, string fileName, string fileId = null, string parentId = null, Func<Stream, Stream> postProcessStream = null)
        {
            // An id is required because both the target folder and the file name are taken from
            // it.
            if (fileId == null)
            {
                throw new Exception(StringTable.GetStringAlt35());
            }

            // The id is split at its last slash: "/docs/report.pdf" gives parentFolder "/docs/"
            // (slash kept) and fileName "report.pdf", while an id with no slash gives an empty
            // folder and the whole id as the name. The update is then a re-upload under that name
            // through CreateFileAsync, and the fileName and parentId arguments are replaced.
            string parentFolder = fileId.Substring(0, fileId.LastIndexOf('/') + 1);
            fileName = fileId.Substring(fileId.LastIndexOf('/') + 1);

            return await CreateFileAsync(path, inputStream, fileName, parentFolder, postProcessStream);
        }

        /// <summary>
        /// Retrieve drive's datas
        /// </summary>
        public override async Task<List<DriveFileEntity>> GetDriveDatasAsync(string path)
        {
            // Lists with a null folder id; GetPermissionsAsync then sees a null Id and also
            // appends the connected permission list.
            return await GetDriveFolderAsync(path, null);

        }

        public override async Task<FileRenameStatus> RenameFileAsync(string path, string newFileName, string idFileToRename)
        {

            try
            {
                IClient client = this.CreateClient(path);
                // A rename is a move inside the same parent: CacheKeyBuilder.GetParentPath derives
                // the parent from the id and base path, and the new name is appended. Any
                // exception, including one from parsing the credentials, is reported as Error.
                if (await client.MoveFile(idFileToRename, CacheKeyBuilder.GetParentPath(idFileToRename, client.BasePath) + newFileName))
                {
                    return FileRenameStatus.Ok;
                }
                return FileRenameStatus.Error;

            }
            catch (Exception)
            {
                return FileRenameStatus.Error;
            }

        }

        /// <summary>
        /// Get files in an existing folder
        /// </summary>
        public override async Task<List<DriveFileEntity>> GetDriveFolderAsync(string path, string idTargetFolder, string limit = null)
        {
            // Depth 1 returns the folder's immediate entries; each one is mapped and gets the
            // login parsed from the path as its default owner mail.
            IEnumerable<Item> leafItemResult = await this.CreateClient(path).ListAsync(idTargetFolder, 1);

            List<DriveFileWithPermissions> result = leafItemResult.Select(response =>
            {
                DriveFileWithPermissions mappedFile = this.FileEntityMapper.MapFile(response);
                mappedFile.OwnerMail = PageCacheExtensions.GetLogin(PageCacheExtensions.GetPathVerify(path));
                return mappedFile;
            }).ToList();
            var accessTokenEntity = new AccessTokenEntity { AccessToken = path };

            // Permissions are fetched once for the whole folder, not once per item, and then
            // matched to the entries below.
            List<FilePermissionEntity> permissions = await GetPermissionsAsync(new DriveFileEntity { Id = idTargetFolder, IsFolder = true }, accessTokenEntity);

            var listOfDriveFileEntity = new List<DriveFileEntity>();

            foreach (var driveFile in result)
            {
                // Entries are matched to items by comparing FileName with the item Name. An item
                // with at least one match is marked shared, gets those entries as its permissions,
                // and takes the first entry's Owner as owner mail, replacing the login set above.
                List<FilePermissionDetails> fileRights = permissions.Select(x => x as FilePermissionDetails).Where(x => x.FileName == driveFile.Name).ToList();
                if (fileRights != null && fileRights.Count > 0)
                {
                    driveFile.IsShared = true;
                    driveFile.Permissions = fileRights;

                    FilePermissionDetails owner = fileRights.FirstOrDefault();
                    if (owner != null) driveFile.OwnerMail = owner.Owner;


                }
                listOfDriveFileEntity.Add(driveFile);

            }

            return listOfDriveFileEntity;
        }

        /// <summary>
        /// Retrieve permissions on file / Folder
        /// </summary>
        public override async Task<List<FilePermissionEntity>> GetPermissionsAsync(DriveFileEntity driveFile, AccessTokenEntity accessToken)
        {
            // Permissions already attached to a shared item are returned as they are, without any
            // request.
            if (driveFile != null && driveFile is DriveFileWithPermissions)
            {
                DriveFileWithPermissions fileWithPermissions = driveFile as DriveFileWithPermissions;
                if (fileWithPermissions.IsShared && fileWithPermissions.Permissions != null && fileWithPermissions.Permissions.Count() > 0)
                {
                    return fileWithPermissions.Permissions.ToList<FilePermissionEntity>();
                }
            }

            // Otherwise the base implementation supplies the list, which may then be extended
            // below.
            List<FilePermissionEntity> permissions = (await base.GetPermissionsAsync(driveFile, accessToken));

            // For the root, meaning an Id equal to the base path derived from the credentials or a
            // null Id, the connected permission list from FetchPermissionsAsync is appended as
            // well.
            if (PageCacheExtensions.getBasePath(PageCacheExtensions.GetPathVerify(accessToken.AccessToken)) == driveFile.Id || driveFile.Id == null)
            {
                List<FilePermissionEntity> returnedConnectedPermissions = await FetchPermissionsAsync(accessToken);

                permissions.AddRange(returnedConnectedPermissions);
            }

            return permissions;

        }

        /// <summary>
        /// Sends an authorized GET to a fixed endpoint on the server and maps the response body
        /// with the XML permission mapper; a non-success status throws, with the status code
        /// appended to the message.
        /// </summary>
        private async Task<List<FilePermissionEntity>> FetchPermissionsAsync(AccessTokenEntity accessToken)
        {
            PageCacheExtensions.GetPathVerify(accessToken.AccessToken);

            HttpRequestMessage request = this.GenerateConnectedRequest(HttpMethod.Get, accessToken.AccessToken, StringTable.GetString30(), null);

            HttpResponseMessage response = await this.Client.SendAsync(request);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(StringTable.GetStringAlt31() + response.StatusCode.ToString());
            }

            IFilePermissionEntityMapper filePermissionEntityMapper = this.GetFilePermissionEntityMapper(accessToken);

            return filePermissionEntityMapper.MapMultiple(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Get file content as Stream
        /// </summary>
        public override async Task<Stream> GetFileContentAsync(string path, string fileId, string revision = null, string pathRoot = null)
        {
            IClient client = this.CreateClient(path);

            // The download is started with a default token, so it cannot be cancelled from here.
            return await client.DownloadFile(fileId, default(CancellationToken));

        }

        public override async Task<ConnectionEntity> GetUserInformationsAsync(AccessTokenEntity accessToken)
        {
            // No request is made: the login and provider name come only from parsing the token
            // string.
            LoginCredentials privKindPathForNextCloud = PageCacheExtensions.GetPathVerify(accessToken.AccessToken);

            return new ConnectionEntity()
            {

                Login = PageCacheExtensions.GetLogin(privKindPathForNextCloud),
                Provider = this.GetProviderName()
            };
        }

        public override async Task<bool> LogoutUserAsync(string path)
        {
            // Only an exact 200 OK counts as a successful logout; other success codes such as 204
            // return false.
            HttpRequestMessage request = this.GenerateConnectedRequest(HttpMethod.Delete, path, StringTable.GetStringAlt33(), null);

            HttpResponseMessage response = await this.Client.SendAsync(request);

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Shared builder for every non-WebDAV call. The URI is the parsed server followed by the
        /// relative url, the Authorization header is a table-string prefix followed by the token
        /// that CacheKeyBuilder derives from the credentials, and one more fixed header is added.
        /// Form data, when given, becomes a URL-encoded body.
        /// </summary>
        private HttpRequestMessage GenerateConnectedRequest(
        HttpMethod method,
        string accessToken,
        string url,
        Dictionary<string, string> formData = null
        )
        {
            LoginCredentials privKindPathForNextCloud = PageCacheExtensions.GetPathVerify(accessToken);

            return new HttpRequestMessage()
            {
                Method = method,
                RequestUri = new Uri(privKindPathForNextCloud.Server + url),
                Headers = {
                { HttpRequestHeader.Authorization.ToString(), StringTable.GetStringAlt05() + CacheKeyBuilder.GetToken(privKindPathForNextCloud) },
                { StringTable.GetString06(), StringTable.GetStringAlt07() }
            },
                Content = formData == null ? null : new FormUrlEncodedContent(formData)
            };
        }

        protected override HttpRequestMessage GenerateRequestToGetPermissions(DriveFileEntity pFile, AccessTokenEntity pAccessToken)
        {
            LoginCredentials privKindPathForNextCloud = PageCacheExtensions.GetPathVerify(pAccessToken.AccessToken);

            // The file id is made relative to the user's root before being placed in the query,
            // and the IsFolder flag selects which of two query fragments is used.
            string relativeFilePath = this.GetRelativeFilePath(pFile.Id, privKindPathForNextCloud.LoginName);

            string queryUrl = StringTable.GetString08() + (pFile.IsFolder ? StringTable.GetString10() : StringTable.GetStringAlt09()) +
                StringTable.GetStringAlt11() + relativeFilePath;

            return this.GenerateConnectedRequest(HttpMethod.Get, pAccessToken.AccessToken, queryUrl, null);
        }

        /// <summary>
        /// Revoking and updating both address a share by appending its permission id to the same
        /// endpoint prefix; they differ only in DELETE versus PUT and the form body.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestToRevokeFileAccess(DriveFileEntity pFile, string pPermissionId, AccessTokenEntity pAccessToken)
        {
            return this.GenerateConnectedRequest(HttpMethod.Delete, pAccessToken.AccessToken, StringTable.GetString12() + pPermissionId, null);
        }

        protected override HttpRequestMessage GenerateRequestToShareDocument(DriveFileEntity pFile, string pEmail, AccessTokenEntity pAccessToken, bool pIsWriter)
        {
            LoginCredentials privKindPathForNextCloud = PageCacheExtensions.GetPathVerify(pAccessToken.AccessToken);

            // The relative path is URL-decoded before posting, and GetFilePermission maps writer
            // or reader access to the value sent to the server.
            var formData = new Dictionary<string, string>
            {
                { StringTable.GetStringAlt13(), HttpUtility.UrlDecode(this.GetRelativeFilePath(pFile.Id, privKindPathForNextCloud.LoginName)) },
                { StringTable.GetString14(), StringTable.GetStringAlt15() },
                { StringTable.GetString16(),  pIsWriter ? PageCacheExtensions.GetFilePermission(FilePermissionEntity.ACCESS_WRITE) : PageCacheExtensions.GetFilePermission(FilePermissionEntity.ACCESS_READ) },
                { StringTable.GetStringAlt17(), pEmail.Split(PageCacheExtensions.PathSeparator, StringSplitOptions.None)[1] }
            };

            return this.GenerateConnectedRequest(HttpMethod.Post, pAccessToken.AccessToken, StringTable.GetString18(), formData);
        }

        protected override HttpRequestMessage generateRequestToUpdatePermission(DriveFileEntity file, string pPermissionId, AccessTokenEntity pAccessToken, bool pIsWriter)
        {
            // Only the new permission value is sent, because the permission id in the URL already
            // identifies the share.
            var formData = new Dictionary<string, string>
            {
                { StringTable.GetString16(), pIsWriter ? PageCacheExtensions.GetFilePermission(FilePermissionEntity.ACCESS_WRITE) : PageCacheExtensions.GetFilePermission(FilePermissionEntity.ACCESS_READ) }
            };

            return this.GenerateConnectedRequest(HttpMethod.Put, pAccessToken.AccessToken, StringTable.GetString12() + pPermissionId, formData);
        }

        // The operations below are overridden above with WebDAV calls, so their base request builders are
        // never used.
        protected override HttpRequestMessage GenerateRequestForDriveDatas(string accessToken, string uri)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForDriveFolder(string accessToken, string id, string? referenceDriveId = null)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForFileContent(string accessToken, string fileId, string? remoteItemid = null, string? parentReferenceDriveId = null)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForDelete(string accessToken, string fileId)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForCreate(string accessToken, Stream file, string fileName, string parentId, Func<Stream, Stream>? streamContentWriter = null)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForCreateDriveFolder(string accessToken, string folderName, string parentId)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForUpdate(string accessToken, Stream file, string fileName, string fileId, string? parentRefDriveId = null, Func<Stream, Stream>? streamContentWriter = null)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForUserInformations(AccessTokenEntity accessToken)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForLogoutUser(string accessToken)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForRename(string accessToken, string filename, string fileId)
        {
            throw new NotSupportedException();
        }

        protected override HttpRequestMessage GenerateRequestForMove(DriveFileEntity fileEntity, string newParentId, AccessTokenEntity accessToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Permission responses from the connected endpoints are parsed as XML;
        /// FetchPermissionsAsync builds its mapper through this method.
        /// </summary>
        protected override IFilePermissionEntityMapper GetFilePermissionEntityMapper(AccessTokenEntity accessToken)
        {
            return new FilePermissionXmlMapper(accessToken);
        }

        /// <summary>
        /// A null id is treated as the root separator. The prefix made of a table string plus the
        /// login name is removed case-insensitively, leaving the path relative to the user's root.
        /// </summary>
        private String GetRelativeFilePath(string pFilePath, string pRootUrl)
        {
            return (pFilePath == null ? StringTable.GetStringAlt01() : pFilePath).Replace(StringTable.GetString00() + pRootUrl, StringTable.GetStringAlt09(), StringComparison.InvariantCultureIgnoreCase);
        }

        protected override HttpRequestMessage GenerateRequestToGetUserPermissionEmail(DriveFileEntity pFile, string pEmailAddress, AccessTokenEntity pAccessToken)
        {
            // The share lookup appends the given address to the same share endpoint prefix used
            // for revoke and update.
            string queryUrl = StringTable.GetString12() + pEmailAddress;

            return this.GenerateConnectedRequest(HttpMethod.Get, pAccessToken.AccessToken, queryUrl, null);
        }

        /// <summary>
        /// Returns the raw response body without parsing it; a non-success status throws with the
        /// status code in the message.
        /// </summary>
        public override async Task<string> GetUserPermissionEmail(DriveFileEntity pFile, string pEmailAddress, AccessTokenEntity pAccessToken)
        {
            HttpRequestMessage generateRequestToGetUserPermissionEmail = this.GenerateRequestToGetUserPermissionEmail(pFile, pEmailAddress, pAccessToken);

            HttpResponseMessage nextCloudResponse = await this.Client.SendAsync(generateRequestToGetUserPermissionEmail);

            if (!nextCloudResponse.IsSuccessStatusCode)
            {
                throw new Exception(StringTable.GetString32() + nextCloudResponse.StatusCode.ToString());
            }

            return await nextCloudResponse.Content.ReadAsStringAsync();

        }
    }
}
