/*
 * Supplies string fragments that callers concatenate into JSON bodies for creating Drive folders
 * and permission entries, plus the permissions path segment. The folder fragments are joined in
 * the order title, value, parents, value, mimeType. The permission fragments use single quotes,
 * which GoogleDriveRequestor swaps for double quotes through QuotationString and ReplaceQuotation
 * before sending.
 */
namespace BrireBex.Google.Constants;

public static class GoogleCreateConstants
{
    #region Createes

    public static string CreateTitleFolder()
    {
        return
            "{ \"title\": \"";
    }

    public static string CreateParentFolder()
    {
        return
            "\", \"parents\": [{\"id\":\"";
    }

    public static string CreateMimeTypeFolder()
    {
        return
            "\"}], \"mimeType\": \"application/vnd.google-apps.folder\"}";
    }

    /// <summary>
    /// The role is inserted as given, and the fragment ends with a comma that leaves the object
    /// open, so another fragment must follow it.
    /// </summary>
    public static string CreatePermissionRole(string role)
    {
        return
            @"{'role': '" + role + @"',";
    }

    public static string CreateEmailAddress(string email)
    {
        return
            @"'emailAddress': '" + email + @"',";
    }

    public static string CreatePermissionType()
    {
        return
            @"'type': 'user'}";
    }

    public static string CreatePermissionNotification()
    {
        return
            @"'sendNotificationEmails': 'false'";
    }

    public static string CreatePermissionSharePath()
    {
        return
            @"/permissions/";
    }

    public static string QuotationString()
    {
        return "'";
    }

    public static string ReplaceQuotation()
    {
        return "\"";
    }
    
    public static string UpdatePermissionRoleEnd()
    {
        return
            @"}";
    }
    #endregion
}
