/*
 * Extension methods turn numeric permission bitmask strings into access-level constants and back,
 * split and join credential strings with a shared separator, and build Base64 credential tokens
 * and parent URLs.
 */
using System;
using System.Text;
using BrireBex.Core.Entity;
using Resources;

namespace App.Caching;

public static class PageCacheExtensions
{
    public const string RootPath = "root";
    public const string BasicAuthScheme = "Basic";

    [Obsolete("Use NCTools.BasicAuthToken.")]
    public static string ToBasicToken(this LoginCredentials auth)
    {
        return CacheKeyBuilder.GetToken(auth);
    }

    public static string ToAccessLevel(this string header)
    {
        // A non-numeric header skips the bit checks and maps to no access; write or delete bits
        // outrank read, so a value with both read and write maps to write.
        if (int.TryParse(header, out int status))
        {
            if (status.HasPermission(DriveOptions.Write) || status.HasPermission(DriveOptions.Delete))
                return FilePermissionEntity.ACCESS_WRITE;
            if (status.HasPermission(DriveOptions.Read))
                return FilePermissionEntity.ACCESS_READ;
        }
        return FilePermissionEntity.ACCESS_NONE;
    }

    public static string GetFilePermission(this string header)
    {
        if (FilePermissionEntity.ACCESS_WRITE == header)
            return 19.ToString();
        if (FilePermissionEntity.ACCESS_READ == header)
            return 1.ToString();
        return (-1).ToString();
    }

    private static bool HasPermission(this int status, DriveOptions permission)
    {
        // True when any bit of the given flag is set in the status value.
        return (status & (int)permission) != 0;
    }

    public static LoginCredentials GetPathVerify(this string auth)
    {
        // Expects at least three separator-delimited parts (server, login, password); fewer throw
        // IndexOutOfRangeException, and extra parts are ignored.
        var parts = auth.Split(PathSeparator, StringSplitOptions.None);
        return new LoginCredentials { Server = parts[0], LoginName = parts[1], AppPassword = parts[2] };
    }

    public static string GetLogin(this LoginCredentials auth)
    {
        // Joins only server and login, matching the first two parts that GetPathVerify reads.
        return auth.Server + PathSeparator + auth.LoginName;
    }

    public static string getBasePath(this LoginCredentials auth)
    {
        return StringTable.GetString00() + auth.LoginName + StringTable.GetStringAlt01();
    }

    public static readonly string PathSeparator = StringTable.GetString02();
}

public static class CacheKeyBuilder
{
    public static string GetToken(LoginCredentials authData)
    {
        var token = authData.LoginName + StringTable.GetStringAlt03() + authData.AppPassword;
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(token));
    }

    public static string GetParentPath(string currentUrl, string path)
    {
        // Trimming trailing slashes first drops the last segment: "a/b/c/" becomes "a/b/c", is cut
        // at index 3 and gives "a/b/"; with no slash, the given path is returned.
        int decodedUrlCut = currentUrl.TrimEnd('/').LastIndexOf('/');
        if (decodedUrlCut < 0) return path;
        return currentUrl.Substring(0, decodedUrlCut + 1);
    }
}
