/*
 * Supplies header values for multipart uploads: a binary content type, and Content-Disposition
 * names for the metadata part (data) and the file part (file).
 */
namespace BrireBex.Google.Constants;

public static class GoogleMultipartConstants
{
    #region Multiparts
    public static string FileContentType()
    {
        return
            "application/octet-stream";
    }
    public static string MultipartTypeData()
    {
        return
            "form-data; name=\"data\"";
    }
    public static string MultipartTypeFile()
    {
        return
            "form-data; name=\"file\"";
    }
    #endregion
}
