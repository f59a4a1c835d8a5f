/*
 * Builds and sends Microsoft Graph HTTP requests for a drive-access layer. Most methods only
 * assemble an HttpRequestMessage for the base DriveRequestor to send, while listing, uploading and
 * site discovery send their own requests through the shared HttpClient. Every item address starts
 * from driveUrl(), so an instance bound to one drive by ForDrive targets that drive and the
 * default instance targets the default drive. Uploads copy the content into a temporary file
 * first. Empty content then falls back to the base simple upload, and anything else opens an
 * upload session and is sent in chunks. Listing calls follow next-page links until none remain,
 * and the collected JSON goes through the injected mappers.
 */
using System.Net;
using BrireBex.Core.Requestor;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using System.Threading.Tasks;
using AuthCallback;
using BrireBex.Core.Provider;
using Microsoft.Extensions.Logging;
using App.Resources;
using DriveSpaceAccess;

namespace Auth
{
    public class GraphDriveRequestor : DriveRequestor<IOneDriveDriveType>
    {
        private const string baseUrl = "https://graph.microsoft.com/v1.0"; // Microsoft Graph API base URL (v1.0)
        private readonly string? _driveId;
        private const string ItemType_Personal = "personal"; // Microsoft Graph API item type for personal drives
        private const int MicrosoftMaxFileSizeBytes = 10 * 1024 * 1024; // 10 MB
        /// <summary>
        /// Folder where uploads stage their content. The public constructor sets it from
        /// IWorkingPathProvider and the forking constructor copies it, so every drive-bound
        /// instance stages into the same folder.
        /// </summary>
        private readonly string _temporaryFolderPath;

        private string driveUrl() => _driveId != null ? StringTable.GetString10() + _driveId : StringTable.GetString11(); // Drive root path: the selected drive when _driveId is set, otherwise the default drive.

        /// <summary>
        /// Maps Graph JSON elements to site and drive-space entities for the site discovery
        /// methods. Each instance, including those made by ForDrive, creates its own mapper.
        /// </summary>
        private readonly DriveSpaceSiteMapper siteMapper = new DriveSpaceSiteMapper();
        /// <summary>
        /// Pairs that ReplaceSpecialCharacters applies in order to file names in
        /// GenerateRequestForCreate. The field is public and mutable, but instances made by
        /// ForDrive build a fresh dictionary, so changes made on one instance do not carry over.
        /// </summary>
        public Dictionary<string, string> CharReplacements = new Dictionary<string, string>
        {
            { StringTable.GetString12(), StringTable.GetString13() },
            { StringTable.GetString14(), StringTable.GetString15() }
        };
        /// <summary>
        /// Role strings picked by isEditor when sharing a document or updating a permission: the
        /// write value for editors, the read value otherwise.
        /// </summary>
        private string _roleValueWrite = StringTable.GetString16();
        private string _roleValueRead = StringTable.GetString17();
        public GraphDriveRequestor(IDriveFileEntityMapper<IOneDriveDriveType> driveItemMapper, IFilePermissionEntityMapper<IOneDriveDriveType> filePermissionEntityMapper, IDriveFileEntityChildrensMapper driveItemChildrensMapper, IConnectionMapper<IOneDriveDriveType> connectionEntityMapper, HttpClient httpClient, IWorkingPathProvider workingPath) : base(driveItemMapper, filePermissionEntityMapper, driveItemChildrensMapper, connectionEntityMapper, httpClient)
        {
            // Only the temporary folder is stored here. _driveId stays null, so this instance
            // addresses the default branch of driveUrl().
            _temporaryFolderPath = workingPath.GetTemporaryFolderPath();
        }

        /// <summary>
        /// Private forking constructor. Copies the immutable fields from <paramref name="parent"/>
        /// and sets _driveId to the given drive.
        /// </summary>
        private GraphDriveRequestor(GraphDriveRequestor parent, string driveId) : base(
            parent.driveFileEntityMapper,
            (IFilePermissionEntityMapper<IOneDriveDriveType>)parent.filePermissionEntityMapper,
            parent.driveFileEntityChildrensMapper,
            parent.connectionEntityMapper,
            parent._client)
        {
            _driveId = driveId;
            _temporaryFolderPath = parent._temporaryFolderPath;
        }

        /// <summary>
        /// Returns this instance when the requested id equals the bound one, so repeated calls with
        /// the same id allocate nothing. Any other id, including null on a bound instance, yields a
        /// new instance that shares the mappers and the HttpClient.
        /// </summary>
        public override IDriveRequestor<IOneDriveDriveType> ForDrive(string driveId)
        {
            return driveId == _driveId ? this : new GraphDriveRequestor(this, driveId);
        }

        /// <summary>
        /// Gathers every item across all pages, then gives the flat list to the children mapper to
        /// build the result. The driveId argument fills the accessToken position of each request
        /// builder it is passed to.
        /// </summary>
        public override async Task<List<DriveFileEntity>> GetDriveDatasAsync(string driveId)
        {
            List<DriveFileEntity> entityFile = new List<DriveFileEntity>();
            string? nextPage = null;
            List<DriveFileEntity> filesWithoutParent = new List<DriveFileEntity>();

            // Only an instance without a bound drive makes this extra request. Its mapped items
            // are held back and appended after all paged items.
            if (_driveId == null)
            {
                var filesWithoutParentResponse = await _client.SendAsync(GenerateRequestForCreateDrive(driveId));
                string filesWithoutParentResponseContent = await filesWithoutParentResponse.Content.ReadAsStringAsync();
                filesWithoutParent = driveFileEntityMapper.MapMultiple(filesWithoutParentResponseContent);
            }

            // The first pass uses the address from GenerateUrl, and each later pass uses the
            // next-page link from the previous reply. The loop stops once a reply carries no link,
            // so a listing spread over three pages costs three requests.
            do
            {
                HttpResponseMessage response;
                if (nextPage == null)
                {
                    response = await _client.SendAsync(GenerateRequestForDriveDatas(driveId, GenerateUrl()));
                }
                else
                {
                    response = await _client.SendAsync(GenerateRequestForDriveDatas(driveId, nextPage));
                }
                string responseContent = await response.Content.ReadAsStringAsync();
                List<DriveFileEntity> entity = driveFileEntityMapper.MapMultiple(responseContent);
                entityFile.AddRange(entity);
                nextPage = GetNextValueUrl(responseContent);
            }
            while (nextPage != null);

            if (_driveId == null)
            {
                entityFile.AddRange(filesWithoutParent);
            }

            // The children mapper receives the whole combined list at once, after every page and
            // the extra request have been read.
            return driveFileEntityChildrensMapper.MapMultiple(entityFile);
        }

        /// <summary>
        /// The address is driveUrl(), the item segment and fileId, so a bound instance deletes
        /// within its own drive.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForDelete(string accessToken, string fileId)
        {
            return httpFactory.HttpRequesterDefault(HttpMethod.Delete, driveUrl() + StringTable.GetString18() + fileId, accessToken);
        }

        protected override HttpRequestMessage GenerateRequestForDriveDatas(string accessToken, string url)
        {
            return httpFactory.HttpRequesterDefault(HttpMethod.Get, url, accessToken);
        }

        /// <summary>
        /// A shared item is read from its owning drive only when both remoteItemId and
        /// parentReferenceDriveId are given. If either is missing, id is looked up in this
        /// instance's drive.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForFileContent(string accessToken, string id, string? remoteItemId = null, string? parentReferenceDriveId = null)
        {
            if (remoteItemId != null && parentReferenceDriveId != null)
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Get, StringTable.GetString20() + parentReferenceDriveId + StringTable.GetString18() + remoteItemId + StringTable.GetString19(), accessToken);
            }
            else
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Get, driveUrl() + StringTable.GetString18() + id + StringTable.GetString19(), accessToken);
            }
        }

        /// <summary>
        /// Path.GetFileName drops any directory part, so "in/a.txt" becomes "a.txt". The name then
        /// passes through ReplaceSpecialCharacters, not URI escaping, before it is placed after the
        /// parent prefix.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForCreate(string accessToken, Stream fileContent, string fileName, string parentId, Func<Stream, Stream>? contentTransform = null)
        {
            string nameFile = Path.GetFileName(fileName);
            var content = StreamContentFactory.Create(fileContent, contentTransform, true);
            return httpFactory.HttpRequesterDefault(HttpMethod.Put, PrefixUrlForPath(parentId) + ReplaceSpecialCharacters(nameFile) + StringTable.GetString19(), accessToken, content);
        }

        /// <summary>
        /// Builds the session address under the root when parentId is null or empty, and under the
        /// parent item otherwise, with the file name URI-escaped. The empty-content fallback passes
        /// no transform, because the staged stream has already been transformed once.
        /// </summary>
        public override async Task<DriveFileEntity?> CreateFileAsync(string accessToken, Stream content, string fileName, string? parentId, Func<Stream, Stream>? contentTransform = null)
        {
            string basePath = string.IsNullOrEmpty(parentId)
                ? driveUrl() + StringTable.GetString85()
                : driveUrl() + StringTable.GetString18() + parentId;

            var url = basePath + StringTable.GetString86() + Uri.EscapeDataString(Path.GetFileName(fileName)) + StringTable.GetString87();
            return await UploadViaSessionAsync(accessToken, content, url, StringTable.GetString88(), contentTransform,
                stream => base.CreateFileAsync(accessToken, stream, fileName, parentId, null));
        }

        /// <summary>
        /// An explicit driveId addresses that drive instead of this instance's. As in
        /// CreateFileAsync, the fallback passes a null transform so the content is not transformed
        /// twice.
        /// </summary>
        public override async Task<DriveFileEntity> UpdateFileAsync(string accessToken, Stream fileContent, string fileName, string? fileId = null, string? driveId = null, Func<Stream, Stream>? contentTransform = null)
        {
            string url = driveId != null
                ? StringTable.GetString10() + driveId + StringTable.GetString18() + fileId + StringTable.GetString100()
                : driveUrl() + StringTable.GetString18() + fileId + StringTable.GetString100();

            return await UploadViaSessionAsync(accessToken, fileContent, url, StringTable.GetString101(), contentTransform,
                stream => base.UpdateFileAsync(accessToken, stream, fileName, fileId, driveId, null));
        }

        /// <summary>
        /// Stages the content in a temporary file so its final length after the transform is known
        /// before any request is made. That length decides between the fallback and a session
        /// upload.
        /// </summary>
        private async Task<DriveFileEntity?> UploadViaSessionAsync(string accessToken, Stream sourceStream, string uploadSessionUrl, string sessionItemName, Func<Stream, Stream>? contentTransform, Func<Stream, Task<DriveFileEntity>> emptyFileUpload)
        {
            // Path.GetRandomFileName supplies a fresh name. FileMode.CreateNew makes the open fail
            // rather than overwrite an existing file of that name.
            string tempFilePath = Path.Combine(_temporaryFolderPath, Path.GetRandomFileName());
            try
            {
                using (var tempFileStream = new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write))
                {
                    // The transform wraps the temporary file stream and is disposed before the
                    // file is reopened, so anything it buffers reaches the file first. Without a
                    // transform the bytes are copied unchanged.
                    using (Stream outputStream = contentTransform is not null
                        ? contentTransform(tempFileStream)
                        : tempFileStream)
                    {
                        await sourceStream.CopyToAsync(outputStream);
                    }
                }

                using (var finalStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    // Zero bytes after the transform take the fallback. For length 0 the chunk
                    // loop would never run and would return null instead of an entity.
                    if (finalStream.Length == 0)
                    {
                        return await emptyFileUpload(finalStream);
                    }

                    string uploadUrl = await CreateUploadSessionAsync(accessToken, uploadSessionUrl, sessionItemName);
                    return await ProcessUploadSessionAsync(finalStream, uploadUrl);
                }
            }
            finally
            {
                // Runs after success and after any exception, including a failed session request
                // or chunk, so the staged copy is removed either way.
                File.Delete(tempFilePath);
            }
        }

        /// <summary>
        /// Posts a JSON body naming the item to the session address and returns the upload URL read
        /// from the reply. A non-success status throws with the status and reply body, and a reply
        /// without the property makes GetProperty throw.
        /// </summary>
        private async Task<string> CreateUploadSessionAsync(string accessToken, string uploadSessionUrl, string sessionItemName)
        {
            // Create upload session
            var content = new StringContent(StringTable.GetString89() + sessionItemName + StringTable.GetString40(), Encoding.UTF8, StringTable.GetString23());
            var createSessionResponse = await _client.SendAsync(httpFactory.HttpRequesterDefault(HttpMethod.Post, uploadSessionUrl, accessToken, content));
            var responseBody = await createSessionResponse.Content.ReadAsStringAsync();

            if (!createSessionResponse.IsSuccessStatusCode)
                throw new Exception(StringTable.GetString90() + createSessionResponse.StatusCode + StringTable.GetString91() + responseBody);

            return JsonDocument.Parse(responseBody).RootElement.GetProperty(StringTable.GetString92()).GetString()!;
        }

        /// <summary>
        /// Sends the file in consecutive chunks of at most MicrosoftMaxFileSizeBytes, each labelled
        /// with a Content-Range. For example, a 26214400-byte file goes as 0-10485759,
        /// 10485760-20971519 and 20971520-26214399, each out of 26214400.
        /// </summary>
        private async Task<DriveFileEntity?> ProcessUploadSessionAsync(Stream fileStream, string uploadUrl)
        {
            long totalSize = fileStream.Length;
            // One buffer is reused for every chunk. ByteArrayContent gets only the first bytesRead
            // bytes, so a shorter last chunk carries no leftover data from the previous one.
            byte[] buffer = new byte[MicrosoftMaxFileSizeBytes];
            long bytesUploaded = 0;

            while (bytesUploaded < totalSize)
            {
                int bytesRead = await ReadFullAsync(fileStream, buffer);
                // Chunk requests are built directly, not through httpFactory. Each carries only
                // its byte range and bytes, sent to the session URL.
                var uploadRequest = new HttpRequestMessage(HttpMethod.Put, uploadUrl)
                {
                    Content = new ByteArrayContent(buffer, 0, bytesRead)
                };
                uploadRequest.Content.Headers.ContentRange = new System.Net.Http.Headers.ContentRangeHeaderValue(bytesUploaded, bytesUploaded + bytesRead - 1, totalSize);

                var uploadResponse = await _client.SendAsync(uploadRequest);
                var uploadResponseContent = await uploadResponse.Content.ReadAsStringAsync();
                // After a failed chunk, a DELETE is sent to the session URL before the exception
                // is thrown. The exception reports the status and the reply body.
                if (!uploadResponse.IsSuccessStatusCode)
                {
                    await _client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, uploadUrl));
                    throw new Exception(StringTable.GetString102() + uploadResponse.StatusCode + StringTable.GetString91() + uploadResponseContent);
                }

                bytesUploaded += bytesRead;
                // Only the reply to the chunk that completes the file is mapped. Earlier replies
                // are read only for error reporting.
                if (bytesUploaded == totalSize)
                {
                    return driveFileEntityMapper.MapSingle(uploadResponseContent);
                }
            }
            // Reached only when the loop ends without bytesUploaded reaching totalSize, for
            // example when the stream is empty.
            return null;
        }

        /// <summary>
        /// Keeps reading until the buffer is full or the stream ends, because a single ReadAsync
        /// may return fewer bytes than requested. The count is below buffer.Length only for the
        /// last chunk or at the end of the stream.
        /// </summary>
        private static async Task<int> ReadFullAsync(Stream stream, byte[] buffer)
        {
            int totalRead = 0;
            int read;
            while (totalRead < buffer.Length && (read = await stream.ReadAsync(buffer, totalRead, buffer.Length - totalRead)) > 0)
            {
                totalRead += read;
            }
            return totalRead;
        }

        // Test URL: https://graph.microsoft.com/v1.0/me/drive/items/{item-id}
        protected override HttpRequestMessage GenerateRequestForUpdate(string accessToken, Stream fileContent, string fileName, string fileId, string? driveId = null, Func<Stream, Stream>? contentTransform = null)
        {
            // Without a driveId the item is addressed in this instance's drive; with one, the
            // address is built from that drive id. Both branches send the content, optionally
            // transformed, as a PUT body.
            if (driveId == null)
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Put, driveUrl() + StringTable.GetString18() + fileId + StringTable.GetString19(), accessToken, StreamContentFactory.Create(fileContent, contentTransform, true));
            }
            else
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Put, StringTable.GetString20() + driveId + StringTable.GetString18() + fileId + StringTable.GetString19(), accessToken, StreamContentFactory.Create(fileContent, contentTransform, true));
            }
        }

        /// <summary>
        /// Sends a PATCH to the item whose id arrives as parentId. The body carries only the last
        /// segment of fileName, so "x/y/new.txt" sends "new.txt".
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForRename(string accessToken, string fileName, string parentId)
        {
            var content = new StringContent(StringTable.GetString21() + Path.GetFileName(fileName) + StringTable.GetString22(), Encoding.UTF8, StringTable.GetString23());

            return httpFactory.HttpRequesterDefault(HttpMethod.Patch, driveUrl() + StringTable.GetString18() + parentId, accessToken, content);
        }

        /// <summary>
        /// Lists an item's contents. A null driveId uses this instance's drive, and any other value
        /// addresses that drive directly.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForDriveFolder(string accessToken, string id, string driveId)
        {
            if (driveId == null)
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Get, driveUrl() + StringTable.GetString18() + id + StringTable.GetString24(), accessToken);
            }
            else
            {
                return httpFactory.HttpRequesterDefault(HttpMethod.Get, StringTable.GetString10() + driveId + StringTable.GetString18() + id + StringTable.GetString24(), accessToken);
            }
        }

        /// <summary>
        /// folderName is concatenated into the JSON body as given. The POST goes to the same
        /// address suffix that GenerateRequestForDriveFolder uses to list the parent's contents.
        /// </summary>
        protected override HttpRequestMessage GenerateRequestForCreateDriveFolder(string accessToken, string folderName, string parentId)
        {
            var content = new StringContent(StringTable.GetString25() + folderName + StringTable.GetString26(), Encoding.UTF8, StringTable.GetString23());
            return httpFactory.HttpRequesterDefault(HttpMethod.Post, driveUrl() + StringTable.GetString18() + parentId + StringTable.GetString24(), accessToken, content);
        }

        /// <summary>
        /// Used only by GetDriveDatasAsync on an instance without a bound drive. Its reply is
        /// mapped and appended after the paged items.
        /// </summary>
        protected HttpRequestMessage GenerateRequestForCreateDrive(string accessToken)
        {
            return httpFactory.HttpRequesterDefault(HttpMethod.Get, driveUrl() + StringTable.GetString27(), accessToken);
        }

        /// <summary>
        /// Reads the next-page link from a reply. It returns null when the key is absent, which
        /// ends every pagination loop here, and it throws when the body is not a JSON object.
        /// </summary>
        private string GetNextValueUrl(string jsonResponse)
        {
            var jsonResponseDict = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonResponse);

            jsonResponseDict!.TryGetValue(StringTable.GetString28(), out var nextLink);

            // Convert JsonElement to string if necessary
            return nextLink?.ToString()!;
        }

        /// <summary>
        /// Lists the SharePoint document libraries reachable by the user.
        /// Returns an empty list when the user's own drive is a personal one.
        /// </summary>
        public override async Task<List<DriveSiteEntity>> GetDriveSitesAsync(string? fileId)
        {
            // Always reads the default drive path, whatever drive this instance is bound to, to
            // decide whether the site search runs at all.
            var myDrive = siteMapper.MapDriveSpace(JsonDocument.Parse(await SendGraphRequestAsync(fileId, StringTable.GetString11())).RootElement, null);

            if (myDrive.DriveType == StringTable.GetString93())
            {
                return new List<DriveSiteEntity>();
            }

            return await GetAllSearchPagesAsync(fileId, StringTable.GetString94());
        }

        /// <summary>
        /// Microsoft Graph: search SharePoint document libraries by name.
        /// </summary>
        public override Task<List<DriveSiteEntity>> SearchDriveSitesAsync(string? fileId, string searchTerm)
        {
            // The term is URI-escaped here because GetAllSearchPagesAsync appends it to the
            // address unchanged.
            return GetAllSearchPagesAsync(fileId, Uri.EscapeDataString(searchTerm));
        }

        /// <summary>
        /// Microsoft Graph: list drives from a known SharePoint site, across all result pages.
        /// </summary>
        public override async Task<List<DriveSpaceEntity>> GetSiteDriveSpacesAsync(string? fileId, DriveSiteEntity site)
        {
            // The site id is inserted unescaped between the two address pieces. Every item from
            // every page is mapped with the site attached.
            var items = await GetAllPagesAsync(fileId, StringTable.GetString96() + site.Id + StringTable.GetString97());
            return items.Select(json => siteMapper.MapDriveSpace(json, site)).ToList();
        }

        /// <summary>
        /// Auto-paginated site search. Collects all pages of the search results.
        /// </summary>
        private async Task<List<DriveSiteEntity>> GetAllSearchPagesAsync(string? fileId, string escapedSearchTerm)
        {
            List<JsonElement> items;
            try
            {
                items = await GetAllPagesAsync(fileId, StringTable.GetString98() + escapedSearchTerm);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Forbidden)
            {
                // Only a 403 from SendGraphRequestAsync becomes ApimConsentRequiredException. Any
                // other failure propagates as an HttpRequestException.
                throw new ApimConsentRequiredException(StringTable.GetString99());
            }

            // Items whose marker property is JSON true are dropped. Items that lack the property,
            // or hold any other value in it, are kept and mapped.
            return items
                .Where(item => !item.TryGetProperty(StringTable.GetString84(), out var hasTerm) || hasTerm.ValueKind != JsonValueKind.True)
                .Select(siteMapper.MapDriveSite)
                .ToList();
        }

        /// <summary>
        /// Internal low-level pagination loop. Accumulates JsonElements across pages.
        /// </summary>
        private async Task<List<JsonElement>> GetAllPagesAsync(string? fileId, string firstUrl)
        {
            // Starts from firstUrl and follows next-page links until a reply has none. Each reply
            // must contain the array property, or GetProperty throws. Pages of 3 and 2 items give
            // a list of 5 in page order.
            var allItems = new List<JsonElement>();
            string? nextLink = firstUrl;

            while (nextLink != null)
            {
                var json = await SendGraphRequestAsync(fileId, nextLink);
                var doc = JsonDocument.Parse(json);

                allItems.AddRange(doc.RootElement.GetProperty(StringTable.GetString46()).EnumerateArray());

                nextLink = GetNextValueUrl(json);
            }

            return allItems;
        }

        /// <summary>
        /// Unlike the request builders, this checks the status itself. On failure it throws an
        /// HttpRequestException carrying the status code, which GetAllSearchPagesAsync filters on.
        /// </summary>
        private async Task<string> SendGraphRequestAsync(string? accessToken, string url)
        {
            var response = await _client.SendAsync(httpFactory.HttpRequesterDefault(HttpMethod.Get, url, accessToken));
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(StringTable.GetString95() + response.StatusCode, null, response.StatusCode);
            }
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// First-page address for GetDriveDatasAsync. Because it builds on driveUrl(), a bound
        /// instance lists its own drive.
        /// </summary>
        private string GenerateUrl()
        {
            return driveUrl() + StringTable.GetString29();
        }

        protected override HttpRequestMessage GenerateRequestForUserInformations(AccessTokenEntity p_accessTokenEntity)
        {
            // Requests the user profile for the token entity's account id, authorized with that
            // entity's own token.
            return httpFactory.HttpRequesterDefault(HttpMethod.Get, StringTable.GetString30() + p_accessTokenEntity.AccountId, p_accessTokenEntity.AccessToken);
        }

        protected override HttpRequestMessage GenerateRequestForLogoutUser(string accessToken)
        {
            // Sign-out is local: DriveSpaceClient removes the stored token and never asks the
            // server, which keeps no session to end for one token.
            throw new NotSupportedException();
        }

        /// <summary>
        /// With a parentId, the name goes after the parent item's prefix; with null or empty, it
        /// goes after the root prefix. GenerateRequestForCreate then appends the name and the
        /// content suffix.
        /// </summary>
        private string PrefixUrlForPath(string? parentId)
        {
            if (!string.IsNullOrEmpty(parentId))
            {
                return driveUrl() + StringTable.GetString18() + parentId + StringTable.GetString31();
            }
            return driveUrl() + StringTable.GetString32();
        }

        protected override HttpRequestMessage GenerateRequestToShareDocument(DriveFileEntity driveDatas, string toEmail, AccessTokenEntity userAccessToken, bool isEditor)
        {
            // isEditor true sends the write role and false the read role. The recipient and role
            // are concatenated into the JSON body, which is posted to the item's sharing address.
            string role = isEditor ? _roleValueWrite : _roleValueRead;
            var content = new StringContent(StringTable.GetString33() + toEmail + StringTable.GetString34() + role + StringTable.GetString35(), Encoding.UTF8, StringTable.GetString23());
            return httpFactory.HttpRequesterDefault(HttpMethod.Post, driveUrl() + StringTable.GetString18() + driveDatas.Id + StringTable.GetString36(), userAccessToken.AccessToken, content);
        }

        protected override HttpRequestMessage GenerateRequestToGetPermissions(DriveFileEntity driveDatas, AccessTokenEntity userAccessToken)
        {
            // Reads the item's permission list with the token from the given token entity.
            return httpFactory.HttpRequesterDefault(HttpMethod.Get, driveUrl() + StringTable.GetString18() + driveDatas.Id + StringTable.GetString37(), userAccessToken.AccessToken);
        }

        protected override HttpRequestMessage GenerateRequestToRevokeFileAccess(DriveFileEntity driveDatas, string toEmail, AccessTokenEntity userAccessToken)
        {
            // toEmail is appended to the permission address, the same address that the email
            // lookup and the permission update use.
            return httpFactory.HttpRequesterDefault(HttpMethod.Delete, driveUrl() + StringTable.GetString18() + driveDatas.Id + StringTable.GetString38() + toEmail, userAccessToken.AccessToken);
        }

        protected override HttpRequestMessage GenerateRequestToGetUserPermissionEmail(DriveFileEntity driveDatas, string toEmail, AccessTokenEntity userAccessToken)
        {
            // Same permission address as revoke and update; the reply is handed back unparsed.
            return httpFactory.HttpRequesterDefault(HttpMethod.Get, driveUrl() + StringTable.GetString18() + driveDatas.Id + StringTable.GetString38() + toEmail, userAccessToken.AccessToken);
        }

        protected override HttpRequestMessage GenerateRequestForMove(DriveFileEntity file, string destinationFolderId, AccessTokenEntity userAccessToken)
        {
            // Sends a PATCH to the item whose body carries only the destination folder id.
            var content = new StringContent(StringTable.GetString39() + destinationFolderId + StringTable.GetString40(), Encoding.UTF8, StringTable.GetString23());
            return httpFactory.HttpRequesterDefault(HttpMethod.Patch, driveUrl() + StringTable.GetString18() + file.Id, userAccessToken.AccessToken, content);
        }
        /// <summary>
        /// Applies each pair of CharReplacements in dictionary enumeration order, replacing every
        /// occurrence, so a later pair sees the result of earlier ones. GenerateRequestForCreate
        /// passes a file name as the argument.
        /// </summary>
        public string ReplaceSpecialCharacters(string role)
        {
            foreach (var (key, value) in CharReplacements)
            {
                role = role.Replace(key, value);
            }
            return role;
        }
        protected override HttpRequestMessage generateRequestToUpdatePermission(DriveFileEntity file, string toEmail, AccessTokenEntity userAccessToken, bool isEditor)
        {
            // Uses the same role choice as sharing. One substitution is applied to the whole
            // assembled body before the PATCH goes to the permission address keyed by toEmail.
            string roleToUpdate = isEditor ? _roleValueWrite : _roleValueRead;
            var content = new StringContent((StringTable.GetString41() + roleToUpdate + StringTable.GetString42()).Replace(StringTable.GetString43(), StringTable.GetString44()), Encoding.UTF8, StringTable.GetString23());
            return httpFactory.HttpRequesterDefault(HttpMethod.Patch, driveUrl() + StringTable.GetString18() + file.Id + StringTable.GetString38() + toEmail, userAccessToken.AccessToken, content);
        }
    }
}
