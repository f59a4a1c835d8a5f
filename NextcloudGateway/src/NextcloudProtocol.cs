using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;

namespace SELSAVIA.NextcloudGateway;

// The paths and headers a Nextcloud client speaks, named once instead of being re-typed at every
// branch.
internal static class NextcloudProtocol
{
    public const string RootPath = "/";
    public const string StatusPath = "/status.php";
    public const string LoginFlowStartPath = "/index.php/login/v2";
    public const string LoginFlowPagePrefix = "/index.php/login/v2/flow/";
    public const string LoginFlowPollPath = "/index.php/login/v2/poll";
    public const string FilesPrefix = "/remote.php/dav/files/";
    public const string UploadsPrefix = "/remote.php/dav/uploads/";

    /// <summary>
    /// Both prefixes end in '/', so the text after either one begins with the account segment.
    /// </summary>
    private static readonly string[] AccountPrefixes = [FilesPrefix, UploadsPrefix];

    private static readonly Dictionary<string, GatewayRoute> FileRoutes = new(StringComparer.OrdinalIgnoreCase)
    {
        [HttpMethods.Get] = GatewayRoute.FileRead,
        [HttpMethods.Put] = GatewayRoute.FileWrite,
        [PropfindMethod] = GatewayRoute.FileList
    };

    private const string CurrentSegment = ".";
    private const string ParentSegment = "..";

    // The name a chunked transfer is moved from once all of its chunks are in.
    public const string AssembledChunk = ".file";

    // The verbs that are not part of HTTP itself.
    public const string PropfindMethod = "PROPFIND";
    public const string MkcolMethod = "MKCOL";
    public const string MoveMethod = "MOVE";

    public const string DestinationHeader = "Destination";
    public const string DepthHeader = "Depth";
    public const string DepthZero = "0";
    public const string OverwriteHeader = "Overwrite";

    // The total size the uploader announces for a transfer.
    public const string TotalLengthHeader = "OC-Total-Length";

    // The name form-encoded POST bodies carry tokens under.
    public const string PollTokenField = "token";

    public const string Version = "30.0.0.0";
    public const string VersionString = "30.0.0";

    public static GatewayRoute RouteOf(string method, string path)
    {
        // Exact matches come first, since the prefix checks below would otherwise also match these
        // paths.
        if (HttpMethods.IsGet(method) && path == RootPath) return GatewayRoute.Root;
        if (HttpMethods.IsGet(method) && path == StatusPath) return GatewayRoute.Status;

        // The login flow is started and polled by form posts; its page is fetched.
        if (HttpMethods.IsPost(method) && path == LoginFlowStartPath) return GatewayRoute.LoginFlowStart;
        if (HttpMethods.IsPost(method) && path == LoginFlowPollPath) return GatewayRoute.LoginFlowPoll;
        if (HttpMethods.IsGet(method) && path.StartsWith(LoginFlowPagePrefix, StringComparison.Ordinal))
        {
            return GatewayRoute.LoginFlowPage;
        }

        // Uploads are checked before files, and every method under the uploads prefix goes to the
        // upload handler.
        if (path.StartsWith(UploadsPrefix, StringComparison.Ordinal)) return GatewayRoute.Upload;
        if (path.StartsWith(FilesPrefix, StringComparison.Ordinal)) return FileRouteOf(method);

        return GatewayRoute.Relay;
    }

    // A path under the files or uploads prefix names an account in its first segment, and belongs to
    // the login only if that segment is the login name. Paths outside both prefixes name no account.
    public static bool IsOfAccount(string path, string loginName)
    {
        // Runs first on the whole unescaped path, so an encoded "%2e%2e" is refused as well.
        if (HasDotSegment(path))
        {
            return false;
        }

        // One probe covers the account folder itself and everything under it, so a trailing slash
        // cannot be used to slip past the check.
        foreach (string prefix in AccountPrefixes)
        {
            if (!path.StartsWith(prefix, StringComparison.Ordinal))
            {
                continue;
            }

            string segment = path[prefix.Length..];
            int separator = segment.IndexOf('/');

            // The segment is unescaped before comparing, so an encoded login name still matches
            // its plain form.
            string name = Uri.UnescapeDataString(separator < 0 ? segment : segment[..separator]);

            return name == loginName;
        }

        // Paths outside both prefixes name no account and are let through.
        return true;
    }

    // A dot segment could step out of the account's own folder, so any path holding one is refused.
    private static bool HasDotSegment(string path)
    {
        foreach (string segment in Uri.UnescapeDataString(path).Split('/'))
        {
            if (segment == CurrentSegment || segment == ParentSegment)
            {
                return true;
            }
        }

        return false;
    }

    private static GatewayRoute FileRouteOf(string method)
        => FileRoutes.GetValueOrDefault(method, GatewayRoute.Relay);
}
