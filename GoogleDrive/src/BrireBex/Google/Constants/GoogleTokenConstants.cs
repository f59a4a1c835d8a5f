/*
 * Holds the OAuth token endpoint, the userinfo endpoint, and the form field names and grant-type
 * values used to build token requests. The requestor combines the client id and secret fields with
 * either the code, redirect_uri and authorization_code grant, or with the refresh_token grant and
 * field. Provider returns the name declared on IGoogleDrive.
 */
namespace BrireBex.Google.Constants;

public static class GoogleTokenConstants
{
    #region Service

    /// <summary>
    /// The one provider name, the one the program finds Google Drive clients by.
    /// </summary>
    public static string Provider()
    {
        return GoogleDrive.IGoogleDrive.GoogleDriveName;
    }
    public static string BaseUrl()
    {
        return
            @"https://oauth2.googleapis.com/token";
    }
    public static string UserInfoUri()
    {
        return
            @"https://www.googleapis.com/oauth2/v2/userinfo";
    }
    public static string ClientId()
    {
        return
            @"client_id";
    }
    public static string ClientSecret()
    {
        return
            @"client_secret";
    }
    public static string ClientCodeField()
    {
        return
            @"code";
    }
    /// <summary>
    /// Same text as RefreshTokenField: this one is the grant_type value, the other is the form key
    /// that carries the token.
    /// </summary>
    public static string GrantTypeRefreshValue()
    {
        return
            "refresh_token";
    }
    public static string GrantTypeCodeValue()
    {
        return
            "authorization_code";
    }
    public static string GrantTypeField()
    {
        return
            "grant_type";
    }
    public static string ClientRedirectUriField()
    {
        return
            "redirect_uri";
    }
    public static string RefreshTokenField()
    {
        return
            "refresh_token";
    }
    #endregion
}
