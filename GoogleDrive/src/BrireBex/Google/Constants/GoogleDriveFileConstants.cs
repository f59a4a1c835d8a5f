/*
 * Provides the JSON keys for the name and parents fields of file-creation metadata.
 */
namespace BrireBex.Google.Constants;

public static class GoogleDriveFileConstants
{
    #region File

    public static string NameParam()
    {
        return
            "name";
    }
    public static string ParentsParam()
    {
        return
            "parents";
    }
    #endregion
}
