/*
 * Builds the HttpRequestMessage for each Drive operation that the DriveRequestor base class sends,
 * using both v2 and v3 endpoints. Most methods assemble a URL from a base constant, the file id
 * and fragments from the constants classes, then hand it with the token to
 * httpFactory.HttpRequesterDefault. Bodies are either JSON strings concatenated from constant
 * fragments, with user values passed through EscapeJsonString, or multipart content.
 * GetDriveDatasAsync is the only method that sends a request itself; it runs the JSON through the
 * file mapper and then the children mapper.
 */
namespace GoogleDrive;

using System.Text.Json;
using BrireBex.Core.Entity;
using BrireBex.Core.Mapper;
using BrireBex.Core.Requestor;
using BrireBex.Google.Constants;
using System.Net.Http;
using AuthCallback;

public class GoogleDriveRequestor(
    IDriveFileEntityMapper<Google> driveFileEntityMapper,
    IFilePermissionEntityMapper<Google> filePermissionEntityMapper,
    IDriveFileEntityChildrensMapper driveFileEntityChildrensMapper,
    IConnectionMapper<Google> connectionMapper,
    HttpClient httpClient
) : DriveRequestor<Google>(
    driveFileEntityMapper,
    filePermissionEntityMapper,
    driveFileEntityChildrensMapper,
    connectionMapper,
    httpClient
)
{
    /// <summary>
    /// Lists items in the root folder that are not trashed, plus items shared with the user, with
    /// all fields. The v2 list response carries the items array that
    /// GoogleDriveFileMapper.MapMultiple reads.
    /// </summary>
    private const string PermissionOrganizerEndpoint = @"https://www.googleapis.com/drive/v2/files?q=('root'%20in%20parents%20and%20trashed%3Dfalse)%20or%20(sharedWithMe=true)&fields=*";

    private const string GetUri = @"https://www.googleapis.com/drive/v3/files/";
    private const string GetContentUri = @"https://www.googleapis.com/drive/v2/files/";
    /// <summary>
    /// Query suffix placed after a file id; alt=media asks for the file's bytes instead of its
    /// metadata.
    /// </summary>
    private const string GetContentAltMediaUri = @"?key={{ key }}&alt=media";
    private const string CreateUri = @"https://www.googleapis.com/upload/drive/v2/files/";
    private const string UpdateContentUri = @"https://www.googleapis.com/upload/drive/v3/files/";
    private const string UpdateUri = @"https://www.googleapis.com/drive/v3/files/";
    private const string UserInformationsUri = @"https://www.googleapis.com/drive/v3/about";
    private const string RevokeUri = @"https://accounts.google.com/o/oauth2/revoke?token=";
    /// <summary>
    /// Role names are read from the constants once per instance.
    /// </summary>
    private string _writerRole = GooglePermissionConstants.WriterPermissionRole();
    private string _readerRole = GooglePermissionConstants.ReaderPermissionRole();

    private static string EscapeJsonString(string value)
    {
        if (value == null)
        {
            return value;
        }

        var encoded = JsonSerializer.Serialize(value);
        return encoded.Substring(1, encoded.Length - 2);
    }

    /// <summary>
    /// Sends the root-and-shared listing request and reads the body as text. It maps the items into
    /// flat entities, then passes them to the children mapper. A body lacking an items array makes
    /// MapMultiple throw.
    /// </summary>
    public override async Task<List<DriveFileEntity>> GetDriveDatasAsync(string accessToken)
    {
        var response = await _client.SendAsync(GenerateRequestForDriveDatas(accessToken, PermissionOrganizerEndpoint));
        var datas = await response.Content.ReadAsStringAsync();
        return driveFileEntityChildrensMapper.MapMultiple(driveFileEntityMapper.MapMultiple(datas));
    }

    protected override HttpRequestMessage GenerateRequestForDriveDatas(string token, string uri)
    {
        return httpFactory.HttpRequesterDefault(HttpMethod.Get, uri, token);
    }

    /// <summary>
    /// Requests the item by id on the v3 files URL with the alt=media suffix.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForDriveFolder(
        string accessToken,
        string driveFileId,
        string pageToken = null
    )
    {
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Get,
            GetUri + driveFileId + GetContentAltMediaUri,
            accessToken
        );
    }

    /// <summary>
    /// Same suffix as GenerateRequestForDriveFolder, but on the v2 files URL.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForFileContent(
        string token,
        string driveFileId,
        string fileName = null,
        string ContentType = null
    )
    {
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Get,
            GetContentUri + driveFileId + GetContentAltMediaUri,
            token
        );
    }

    /// <summary>
    /// Deletion moves the file to trash with a PATCH setting trashed to true, instead of sending an
    /// HTTP DELETE.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForDelete(string accessToken, string fileId)
    {
        var content = new StringContent(
            GoogleUpdateConstants.TrashedUpdate(),
            System.Text.Encoding.UTF8,
            GoogleUpdateConstants.JsonContentType()
        );
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Patch,
            UpdateUri + fileId,
            accessToken,
            content
        );
    }

    protected override HttpRequestMessage GenerateRequestForCreate(
        string token,
        Stream fileContent,
        string fileName,
        string parentId,
        Func<Stream, Stream> encryptFunc = null
    )
    {
        Dictionary<string, object> metadata = new Dictionary<string, object>();
        metadata.Add(GoogleDriveFileConstants.NameParam(), Path.GetFileName(fileName));
        List<string> parents = new List<string>();
        if (!string.IsNullOrEmpty(parentId))
        {
            parents.Add(
                parentId
            );
        }

        metadata.Add(GoogleDriveFileConstants.ParentsParam(), parents);
        // Json metadata
        var multipartContent = new MultipartFormDataContent();
        var jsonContent = new StreamContent(
            new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
                JsonSerializer.Serialize(metadata)
            ))
        );
        jsonContent.Headers.ContentType =
            System.Net.Http.Headers.MediaTypeHeaderValue.Parse(GoogleUpdateConstants.JsonContentType());
        jsonContent.Headers.ContentDisposition =
            System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(GoogleMultipartConstants.MultipartTypeData());
        // File content
        var fileContentMultipart = StreamContentFactory.Create(
            fileContent,
            encryptFunc,
            true
        );
        fileContentMultipart.Headers.ContentType =
            System.Net.Http.Headers.MediaTypeHeaderValue.Parse(GoogleMultipartConstants.FileContentType());
        fileContentMultipart.Headers.ContentDisposition =
            System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(GoogleMultipartConstants.MultipartTypeFile());
        multipartContent.Add(jsonContent);
        multipartContent.Add(fileContentMultipart);

        return httpFactory.HttpRequesterDefault(HttpMethod.Post, CreateUri, token, multipartContent);
    }

    /// <summary>
    /// POSTs a folder body to the v3 files URL. For example, name Reports and parent abc give {
    /// "title": "Reports", "parents": [{"id":"abc"}], "mimeType":
    /// "application/vnd.google-apps.folder"}.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForCreateDriveFolder(string token, string name,
        string parentId)
    {
        var content = new StringContent(
            GoogleCreateConstants.CreateTitleFolder() + EscapeJsonString(name) + GoogleCreateConstants.CreateParentFolder() +
            EscapeJsonString(parentId) + GoogleCreateConstants.CreateMimeTypeFolder(),
            System.Text.Encoding.UTF8,
            GoogleUpdateConstants.JsonContentType()
        );
        return httpFactory.HttpRequesterDefault(HttpMethod.Post, UpdateUri, token, content);
    }

    /// <summary>
    /// PUTs a multipart body holding only the file part to the v3 upload URL, with no metadata
    /// part.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForUpdate(
        string token,
        Stream fileContent,
        string fileName,
        string fileId,
        string parentId = null,
        Func<Stream, Stream> encryptFunc = null
    )
    {
        var multipartContent = new MultipartFormDataContent();
        var fileContentMultipart = StreamContentFactory.Create(
            fileContent,
            encryptFunc,
            true
        );

        fileContentMultipart.Headers.ContentType =
            System.Net.Http.Headers.MediaTypeHeaderValue.Parse(GoogleMultipartConstants.FileContentType());
        fileContentMultipart.Headers.ContentDisposition =
            System.Net.Http.Headers.ContentDispositionHeaderValue.Parse(GoogleMultipartConstants.MultipartTypeFile());

        multipartContent.Add(fileContentMultipart);

        return httpFactory.HttpRequesterDefault(HttpMethod.Put, UpdateContentUri + fileId, token, multipartContent);
    }

    /// <summary>
    /// Renames by PATCH with the escaped leaf name and trashed set to false, so the rename also
    /// restores a trashed file. For example, dir/new.txt gives { "name": "new.txt", "trashed":
    /// false}.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForRename(string token, string fileName, string fileId)
    {
        var content = new StringContent(
            GoogleUpdateConstants.NameUpdate() + EscapeJsonString(Path.GetFileName(fileName)) +
            GoogleUpdateConstants.TrashedFalseUpdate(),
            System.Text.Encoding.UTF8,
            GoogleUpdateConstants.JsonContentType()
        );
        return httpFactory.HttpRequesterDefault(HttpMethod.Patch, UpdateUri + fileId, token, content);
    }

    protected override HttpRequestMessage GenerateRequestForUserInformations(AccessTokenEntity accessToken)
    {
        return httpFactory.HttpRequesterDefault(HttpMethod.Get, UserInformationsUri, accessToken.AccessToken);
    }

    /// <summary>
    /// The token goes into the revoke URL's query string and is also passed to the request factory.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForLogoutUser(string accessToken)
    {
        return httpFactory.HttpRequesterDefault(HttpMethod.Get, RevokeUri + accessToken, accessToken);
    }

    /// <summary>
    /// Builds the permission body with single quotes, then the whole body has them replaced by
    /// double quotes.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestToShareDocument(DriveFileEntity driveFileInformation,
        string email,
        AccessTokenEntity accessToken,
        bool hasWriteAccess)
    {
        // Write access maps to writer, otherwise reader.
        var role = hasWriteAccess ? _writerRole : _readerRole;
        var content = new StringContent(
            (
            GoogleCreateConstants.CreatePermissionRole(role)
            + GoogleCreateConstants.CreateEmailAddress(EscapeJsonString(email))
            + GoogleCreateConstants.CreatePermissionType()
            + GoogleCreateConstants.CreatePermissionNotification()
            ).Replace(
                GoogleCreateConstants.QuotationString(),
                GoogleCreateConstants.ReplaceQuotation()
            )
            ,
            System.Text.Encoding.UTF8,
            GoogleUpdateConstants.JsonContentType()
        );
        // POSTs to files/{id}/permissions on the v3 URL.
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Post,
            UpdateUri + driveFileInformation.Id + GoogleCreateConstants.CreatePermissionSharePath(),
            accessToken.AccessToken,
            content
        );
    }

    /// <summary>
    /// Lists a file's permissions at files/{id}/permissions.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestToGetPermissions(DriveFileEntity driveFileInformation,
        AccessTokenEntity accessToken)
    {
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Get,
            UpdateUri + driveFileInformation.Id + GoogleUpdateConstants.GetAllPermissionsPath(),
            accessToken.AccessToken
        );
    }

    /// <summary>
    /// Uses the email as the permission segment in files/{id}/permissions/{email} and asks only for
    /// the role and emailAddress fields.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestToGetUserPermissionEmail(
        DriveFileEntity driveFileInformation,
        string email,
        AccessTokenEntity accessToken)
    {
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Get,
            UpdateUri + driveFileInformation.Id + GoogleCreateConstants.CreatePermissionSharePath() + email +
            GoogleUpdateConstants.GetEmailPermissionRolePath(),
            accessToken.AccessToken
        );
    }

    /// <summary>
    /// DELETEs the permission addressed by the email in the same position as in
    /// GenerateRequestToGetUserPermissionEmail.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestToRevokeFileAccess(DriveFileEntity driveFileInformation,
        string email, AccessTokenEntity accessToken)
    {
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Delete,
            UpdateUri + driveFileInformation.Id + GoogleCreateConstants.CreatePermissionSharePath() + email,
            accessToken.AccessToken
        );
    }

    /// <summary>
    /// Moves by PATCH with addParents set to the target id and removeParents set to the current
    /// ParentId. For example, file f in folder p moving to folder q gives
    /// files/f?addParents=q&amp;removeParents=p. A null ParentId leaves removeParents empty.
    /// </summary>
    protected override HttpRequestMessage GenerateRequestForMove(DriveFileEntity driveFileInformation, string id,
        AccessTokenEntity accessToken)
    {
        return httpFactory.HttpRequesterDefault(
            new HttpMethod(GoogleUpdateConstants.ReplaceParentFolderMethod()),
            UpdateUri + driveFileInformation.Id + GoogleUpdateConstants.ReplaceParentFolderPath() + id +
            GoogleUpdateConstants.OldParentFolderPath() + driveFileInformation.ParentId,
            accessToken.AccessToken
        );
    }

    /// <summary>
    /// PATCHes the permission addressed by the email with a body holding only the role, with single
    /// quotes swapped to double quotes as in sharing.
    /// </summary>
    protected override HttpRequestMessage generateRequestToUpdatePermission(DriveFileEntity driveFileInformation,
        string email, AccessTokenEntity accessToken, bool hasWriteAccess)
    {
        var role = hasWriteAccess ? _writerRole : _readerRole;
        var content = new StringContent(
            (
               GoogleCreateConstants.CreatePermissionRole(role)
                + GoogleCreateConstants.UpdatePermissionRoleEnd()
                
            ).Replace(
                GoogleCreateConstants.QuotationString(),
                GoogleCreateConstants.ReplaceQuotation()
            )
            ,
            System.Text.Encoding.UTF8,
            GoogleUpdateConstants.JsonContentType()
        );
        return httpFactory.HttpRequesterDefault(
            HttpMethod.Patch,
            UpdateUri + driveFileInformation.Id + GoogleCreateConstants.CreatePermissionSharePath() + email,
            accessToken.AccessToken,
            content
        );
    }
}
