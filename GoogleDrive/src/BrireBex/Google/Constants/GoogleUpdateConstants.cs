/*
 * Provides JSON bodies and URL fragments for Drive file updates. These cover trashing, renaming
 * (NameUpdate, escaped name, TrashedFalseUpdate), moving by PATCH with addParents and
 * removeParents, and listing or reading permissions.
 */
namespace BrireBex.Google.Constants;

public static class GoogleUpdateConstants
{
    #region Updates

    public static string TrashedUpdate()
    {
        return
            "{'trashed': true}";
    }
    public static string NameUpdate()
    {
        return "{ \"name\": \"";
    }
    public static string TrashedFalseUpdate()
    {
        return
            "\", \"trashed\": false}";
    }

    public static string JsonContentType()
    {
        return "application/json";
    }
    public static string ReplaceParentFolderMethod()
    {
        return
            "PATCH";
    }
    public static string ReplaceParentFolderPath()
    {
        return
            "?addParents=";
    }
    
    public static string GetAllPermissionsPath()
    {
        return
            "/permissions";
    }
    
    public static string GetEmailPermissionRolePath()
    {
        return
            "?fields=role,emailAddress";
    }
    
    /// <summary>
    /// Starts with &amp; because it is appended after the query that ReplaceParentFolderPath has
    /// already opened with ?addParents=.
    /// </summary>
    public static string OldParentFolderPath()
    {
        return
            "&removeParents=";
    }

    #endregion
}
