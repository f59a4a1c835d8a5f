/*
 * Provides the two Drive permission role names, writer and reader, that requests choose between by
 * write access.
 */
namespace BrireBex.Google.Constants;

public static class GooglePermissionConstants
{
    #region Permissions

    public static string WriterPermissionRole()
    {
        return
            "writer";
    }

    public static string ReaderPermissionRole()
    {
        return
            "reader";
    }

    #endregion
}
