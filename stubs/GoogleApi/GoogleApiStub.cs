// Stand-in for the Google Drive API and Google sign-in, for runs and tests on this machine.
// It keeps users, tokens, files (with their bytes) and permissions in memory and answers only the
// requests the program's Google Drive code sends, routed by path whatever host the request named:
//   sign-in : GET /o/oauth2/v2/auth (or any GET carrying redirect_uri and state) redirects to
//             redirect_uri?code=..&state=..; POST /token (authorization_code, refresh_token grants);
//             GET /oauth2/v2/userinfo; GET|POST /o/oauth2/revoke?token=..
//   drive   : GET /drive/v2/files?q=.. (list), GET /drive/v2|v3/files/{id} (metadata; alt=media gives a
//             file's bytes or a folder's children), POST /upload/drive/v2/files (multipart create),
//             PUT /upload/drive/v3/files/{id} (new content), POST /drive/v3/files (folder),
//             PATCH /drive/v3/files/{id} (name, trashed, addParents/removeParents), GET /drive/v3/about,
//             /drive/v3/files/{id}/permissions[/{permissionId or email}] (POST, GET, PATCH, DELETE).
// Replies use the v2 field names the program's mappers read ({"items":[..]} for lists). Request bodies are read leniently,
// like Google's own reader: single quotes, trailing commas and text after the first JSON value pass.
// The user signing in is login_hint when given, else $GOOGLE_STUB_USER (default drive.user@example.com).
// Access tokens last $GOOGLE_STUB_TOKEN_SECONDS (default 3599). Request addresses are never logged.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace GoogleApi;

public static class GoogleApiStub
{
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var store = new DriveStore(
            Environment.GetEnvironmentVariable("GOOGLE_STUB_USER") ?? "drive.user@example.com",
            int.TryParse(Environment.GetEnvironmentVariable("GOOGLE_STUB_TOKEN_SECONDS"), out var s) ? s : 3599);
        MapSignIn(app, store);
        MapDrive(app, store);
        return app;
    }

    private static IResult Error(int status, string reason) =>
        Results.Json(new { error = new { code = status, message = reason } }, statusCode: status);

    private static string? Q(HttpContext ctx, string key)
    {
        var v = ctx.Request.Query[key].ToString();
        return string.IsNullOrEmpty(v) ? null : v;
    }

    // ---------------------------------------------------------------- sign-in

    private static void MapSignIn(WebApplication app, DriveStore store)
    {
        IResult Authorize(HttpContext ctx)
        {
            var redirect = Q(ctx, "redirect_uri");
            if (redirect == null || !Uri.TryCreate(redirect, UriKind.Absolute, out var target) || !target.IsLoopback)
                return Error(400, "redirect_uri_mismatch");
            string code;
            lock (store)
                code = store.IssueCode(Q(ctx, "client_id"), redirect, Q(ctx, "login_hint") ?? store.DefaultUser, Q(ctx, "scope"));
            var state = Q(ctx, "state");
            // Signs in at once, with no consent page or password, and only to loopback redirect
            // addresses. Google asks the person and checks redirect_uri against the client's
            // registered list.
            return Results.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + Uri.EscapeDataString(code)
                                    + (state == null ? "" : "&state=" + Uri.EscapeDataString(state)));
        }
        app.MapGet("/o/oauth2/v2/auth", Authorize);
        app.MapFallback((HttpContext ctx) =>
            HttpMethods.IsGet(ctx.Request.Method) && Q(ctx, "redirect_uri") != null && Q(ctx, "state") != null
                ? Authorize(ctx) : Error(404, "notFound"));

        async Task<IResult> Token(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType) return Error(400, "invalid_request");
            var form = await ctx.Request.ReadFormAsync();
            string? F(string k) => string.IsNullOrEmpty(form[k]) ? null : form[k].ToString();
            lock (store)
            {
                TokenGrant? grant = F("grant_type") switch
                {
                    "authorization_code" => store.RedeemCode(F("code"), F("client_id"), F("redirect_uri")),
                    "refresh_token" => store.Refresh(F("refresh_token"), F("client_id")),
                    _ => null
                };
                // Any non-empty client_secret passes here, and no PKCE code_verifier is checked.
                // Google checks both.
                if (grant == null || F("client_secret") == null)
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                var reply = new JsonObject
                {
                    ["access_token"] = grant.AccessToken,
                    ["expires_in"] = store.TokenSeconds,
                    ["token_type"] = "Bearer",
                    ["scope"] = grant.Scope,
                    ["email"] = grant.Email
                };
                if (grant.RefreshToken != null) reply["refresh_token"] = grant.RefreshToken;
                return Results.Json(reply);
            }
        }
        app.MapPost("/token", (Delegate)Token);

        IResult UserInfo(HttpContext ctx)
        {
            lock (store)
            {
                var user = store.UserOf(ctx);
                if (user == null) return Error(401, "unauthenticated");
                return Results.Json(new { id = store.IdOf(user), email = user, verified_email = true,
                    name = user.Split('@')[0], picture = "" });
            }
        }
        app.MapGet("/oauth2/v2/userinfo", UserInfo);

        IResult Revoke(HttpContext ctx)
        {
            lock (store)
                return store.Revoke(Q(ctx, "token")) ? Results.Ok() : Results.Json(new { error = "invalid_token" }, statusCode: 400);
        }
        app.MapMethods("/o/oauth2/revoke", new[] { "GET", "POST" }, Revoke);
    }

    // ---------------------------------------------------------------- drive

    private static void MapDrive(WebApplication app, DriveStore store)
    {
        // Every drive call runs signed in and under the store's lock.
        RouteHandlerBuilder Route(string method, string pattern, Func<HttpContext, string, string?, IResult> handler) =>
            app.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
            {
                string? body = null; byte[]? media = null; JsonElement? meta = null;
                if (IsMultipart(ctx)) (meta, media) = await ReadMultipart(ctx);
                else body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
                lock (store)
                {
                    var user = store.UserOf(ctx);
                    if (user == null) return Error(401, "Invalid Credentials");
                    ctx.Items["meta"] = meta; ctx.Items["media"] = media;
                    return handler(ctx, user, body);
                }
            });

        Route("GET", "/drive/v2/files", (ctx, user, _) =>
        {
            Func<Item, bool> filter;
            try { filter = DriveQuery.Parse(Q(ctx, "q"), store, user); }
            catch (FormatException) { return Error(400, "Invalid Value"); }
            var items = store.Items.Values.Where(i => store.CanRead(i, user) && filter(i));
            // Every match comes back in one list, and maxResults and pageToken are ignored. Drive
            // returns pages with a nextPageToken.
            return Results.Json(new JsonObject { ["kind"] = "drive#fileList", ["items"] = List(store, items, user) });
        });

        IResult GetFile(HttpContext ctx, string user, string? _)
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            // Asking for root gives a bare list of its children here. Drive returns the root
            // folder's own metadata.
            if (id == DriveStore.Root)
                return Results.Json(new JsonObject { ["items"] = List(store, store.Children(id, user), user) });
            if (!store.Items.TryGetValue(id, out var item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            if (Q(ctx, "alt") != "media") return Results.Json(store.Json(item, user));
            // alt=media on a folder lists its children here. Drive refuses to download a folder.
            if (item.IsFolder) return Results.Json(new JsonObject { ["items"] = List(store, store.Children(id, user), user) });
            return Results.Bytes(item.Content, "application/octet-stream");
        }
        Route("GET", "/drive/v2/files/{id}", GetFile);
        Route("GET", "/drive/v3/files/{id}", GetFile);

        Route("POST", "/upload/drive/v2/files", (ctx, user, _) =>
        {
            var meta = ctx.Items["meta"] as JsonElement?;
            var media = ctx.Items["media"] as byte[];
            // Only multipart uploads are taken. A plain media or resumable upload, which Drive
            // accepts, gets a 400 here.
            if (media == null) return Error(400, "Media is required");
            var parent = FirstParent(meta) ?? DriveStore.Root;
            if (!store.CanWriteInto(parent, user)) return Error(404, "File not found: " + parent);
            var item = store.Add(Str(meta, "name") ?? Str(meta, "title") ?? "Untitled",
                Str(meta, "mimeType") ?? "application/octet-stream", parent, user, media);
            return Results.Json(store.Json(item, user));
        });

        IResult UpdateContent(HttpContext ctx, string user, string? _)
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            if (!store.Items.TryGetValue(id, out var item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            if (!store.CanWrite(item, user)) return Error(403, "insufficientFilePermissions");
            // Any metadata part sent with the new content is ignored here. Drive applies it in the
            // same call.
            if (ctx.Items["media"] is not byte[] media) return Error(400, "Media is required");
            item.Content = media;
            store.Touch(item, user);
            return Results.Json(store.Json(item, user));
        }
        Route("PUT", "/upload/drive/v3/files/{id}", UpdateContent);

        Route("POST", "/drive/v3/files", (ctx, user, body) =>
        {
            var meta = Lenient(body);
            if (meta == null) return Error(400, "Parse Error");
            var parent = FirstParent(meta) ?? DriveStore.Root;
            if (!store.CanWriteInto(parent, user)) return Error(404, "File not found: " + parent);
            var item = store.Add(Str(meta, "name") ?? Str(meta, "title") ?? "Untitled",
                Str(meta, "mimeType") ?? "application/octet-stream", parent, user, Array.Empty<byte>());
            return Results.Json(store.Json(item, user));
        });

        Route("PATCH", "/drive/v3/files/{id}", (ctx, user, body) =>
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            if (!store.Items.TryGetValue(id, out var item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            if (!store.CanWrite(item, user)) return Error(403, "insufficientFilePermissions");
            var meta = string.IsNullOrWhiteSpace(body) ? null : Lenient(body);
            if (!string.IsNullOrWhiteSpace(body) && meta == null) return Error(400, "Parse Error");
            var add = Q(ctx, "addParents");
            if (add != null && !store.CanWriteInto(add, user)) return Error(404, "File not found: " + add);
            if ((Str(meta, "name") ?? Str(meta, "title")) is { } name) item.Name = name;
            if (meta is { ValueKind: JsonValueKind.Object } m && m.TryGetProperty("trashed", out var t)
                && t.ValueKind is JsonValueKind.True or JsonValueKind.False)
                item.Trashed = t.GetBoolean();
            foreach (var old in (Q(ctx, "removeParents") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                item.Parents.Remove(old);
            if (add != null) item.Parents.AddRange(add.Split(',').Where(p => !item.Parents.Contains(p)));
            store.Touch(item, user);
            return Results.Json(store.Json(item, user));
        });

        Route("GET", "/drive/v3/about", (ctx, user, _) => Results.Json(new
        {
            kind = "drive#about",
            user = new { kind = "drive#user", displayName = user.Split('@')[0], emailAddress = user, permissionId = store.IdOf(user), me = true }
        }));

        // ---- permissions
        Route("POST", "/drive/v3/files/{id}/permissions", (ctx, user, body) =>
        {
            if (OwnedFile(ctx, user, out var item) is { } fail) return fail;
            var p = Lenient(body);
            var email = Str(p, "emailAddress");
            var role = Str(p, "role");
            if (email == null || role is not ("reader" or "writer" or "commenter")) return Error(400, "Invalid Value");
            var perm = item!.Permissions.FirstOrDefault(x => x.Email == email);
            if (perm == null) item.Permissions.Add(perm = new Permission(store.IdOf(email), Str(p, "type") ?? "user", role, email));
            else perm.Role = role;
            return Results.Json(PermissionJson(perm, null));
        });
        Route("GET", "/drive/v3/files/{id}/permissions", (ctx, user, _) =>
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            if (!store.Items.TryGetValue(id, out var item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            var list = new JsonArray();
            foreach (var p in store.AllPermissions(item)) list.Add(PermissionJson(p, null));
            return Results.Json(new JsonObject { ["kind"] = "drive#permissionList", ["items"] = list });
        });
        Route("GET", "/drive/v3/files/{id}/permissions/{pid}", (ctx, user, _) =>
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            if (!store.Items.TryGetValue(id, out var item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            var p = FindPermission(store.AllPermissions(item), ctx);
            // Only this route honours fields, and only as a flat list of top-level names. Drive
            // applies field masks, nested ones included, on every call.
            return p == null ? Error(404, "Permission not found") : Results.Json(PermissionJson(p, Q(ctx, "fields")));
        });
        Route("PATCH", "/drive/v3/files/{id}/permissions/{pid}", (ctx, user, body) =>
        {
            if (OwnedFile(ctx, user, out var item) is { } fail) return fail;
            var p = FindPermission(item!.Permissions, ctx);
            if (p == null) return Error(404, "Permission not found");
            var role = Str(Lenient(body), "role");
            if (role is not ("reader" or "writer" or "commenter")) return Error(400, "Invalid Value");
            p.Role = role;
            return Results.Json(PermissionJson(p, null));
        });
        Route("DELETE", "/drive/v3/files/{id}/permissions/{pid}", (ctx, user, _) =>
        {
            if (OwnedFile(ctx, user, out var item) is { } fail) return fail;
            var p = FindPermission(item!.Permissions, ctx);
            if (p == null) return Error(404, "Permission not found");
            item.Permissions.Remove(p);
            return Results.NoContent();
        });

        // Only the owner may share here. Drive by default also lets writers add and change
        // permissions.
        IResult? OwnedFile(HttpContext ctx, string user, out Item? item)
        {
            var id = (string)ctx.Request.RouteValues["id"]!;
            if (!store.Items.TryGetValue(id, out item) || !store.CanRead(item, user)) return Error(404, "File not found: " + id);
            return item.Owner == user ? null : Error(403, "insufficientFilePermissions");
        }
    }

    private static JsonArray List(DriveStore store, IEnumerable<Item> items, string user) =>
        new(items.OrderBy(i => i.Name).Select(i => (JsonNode)store.Json(i, user)).ToArray());

    private static Permission? FindPermission(IEnumerable<Permission> permissions, HttpContext ctx)
    {
        var pid = (string)ctx.Request.RouteValues["pid"]!;
        return permissions.FirstOrDefault(p => p.Id == pid || string.Equals(p.Email, pid, StringComparison.OrdinalIgnoreCase));
    }

    private static JsonObject PermissionJson(Permission p, string? fields)
    {
        var all = new JsonObject
        {
            ["kind"] = "drive#permission", ["id"] = p.Id, ["type"] = p.Type, ["role"] = p.Role, ["emailAddress"] = p.Email
        };
        if (fields == null) return all;
        var some = new JsonObject();
        foreach (var f in fields.Split(',', StringSplitOptions.TrimEntries))
            if (all[f] is { } v) some[f] = v.DeepClone();
        return some;
    }

    private static bool IsMultipart(HttpContext ctx) =>
        ctx.Request.ContentType?.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>Reads a multipart body: the JSON part (if any) as metadata and the other part as the bytes.</summary>
    private static async Task<(JsonElement?, byte[]?)> ReadMultipart(HttpContext ctx)
    {
        var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(ctx.Request.ContentType).Boundary).Value;
        var reader = new MultipartReader(boundary!, ctx.Request.Body);
        JsonElement? meta = null; byte[]? media = null;
        while (await reader.ReadNextSectionAsync() is { } section)
        {
            using var buffer = new MemoryStream();
            await section.Body.CopyToAsync(buffer);
            if (section.ContentType?.Contains("json", StringComparison.OrdinalIgnoreCase) == true && meta == null)
                meta = Lenient(Encoding.UTF8.GetString(buffer.ToArray()));
            else
                media = buffer.ToArray();
        }
        return (meta, media);
    }

    /// <summary>Reads the first JSON value of a body, accepting single quotes and trailing commas.</summary>
    internal static JsonElement? Lenient(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        foreach (var candidate in new[] { text, text.Replace('\'', '"') })
        {
            try
            {
                var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(candidate),
                    new JsonReaderOptions { AllowTrailingCommas = true });
                return JsonElement.ParseValue(ref reader);
            }
            catch (JsonException) { }
        }
        return null;
    }

    private static string? Str(JsonElement? e, string key) =>
        e is { ValueKind: JsonValueKind.Object } o && o.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString() : null;

    /// <summary>parents given as ["id"] (v3) or [{"id":"id"}] (v2).</summary>
    private static string? FirstParent(JsonElement? e)
    {
        if (e is not { ValueKind: JsonValueKind.Object } o || !o.TryGetProperty("parents", out var ps)
            || ps.ValueKind != JsonValueKind.Array || ps.GetArrayLength() == 0) return null;
        var first = ps[0];
        var id = first.ValueKind == JsonValueKind.String ? first.GetString() : Str(first, "id");
        return string.IsNullOrEmpty(id) ? null : id;
    }
}

public class Permission(string id, string type, string role, string email)
{
    public string Id { get; } = id;
    public string Type { get; } = type;
    public string Role { get; set; } = role;
    public string Email { get; } = email;
}

public class Item
{
    public string Id { get; init; } = "";
    public string Name { get; set; } = "";
    public string MimeType { get; init; } = "";
    public string Owner { get; init; } = "";
    public List<string> Parents { get; } = new();
    public bool Trashed { get; set; }
    public byte[] Content { get; set; } = Array.Empty<byte>();
    public DateTime Created { get; init; }
    public DateTime Modified { get; set; }
    public string LastModifyingUser { get; set; } = "";
    public List<Permission> Permissions { get; } = new();
    public bool IsFolder => MimeType == DriveStore.FolderType;
}

public record TokenGrant(string AccessToken, string? RefreshToken, string Email, string? Scope);

/// <summary>Users, sign-in codes, tokens and files of the stand-in. Callers hold its lock.</summary>
public class DriveStore(string defaultUser, int tokenSeconds)
{
    public const string Root = "root";
    public const string FolderType = "application/vnd.google-apps.folder";

    public string DefaultUser { get; } = defaultUser;
    public int TokenSeconds { get; } = tokenSeconds;
    public Dictionary<string, Item> Items { get; } = new();
    private readonly Dictionary<string, string> _userIds = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (string? ClientId, string Redirect, string Email, string? Scope, DateTime Until)> _codes = new();
    private readonly Dictionary<string, (string Email, DateTime Until)> _accessTokens = new();
    private readonly Dictionary<string, (string? ClientId, string Email, string? Scope)> _refreshTokens = new();

    private static string NewSecret(int bytes = 24) => Base64UrlEncoder(RandomNumberGenerator.GetBytes(bytes));
    private static string Base64UrlEncoder(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    public string IdOf(string email)
    {
        if (!_userIds.TryGetValue(email, out var id))
            _userIds[email] = id = "1" + (_userIds.Count + 1).ToString("D20");
        return id;
    }

    public string IssueCode(string? clientId, string redirect, string email, string? scope)
    {
        var code = "4/" + NewSecret();
        _codes[code] = (clientId, redirect, email, scope, DateTime.UtcNow.AddMinutes(10));
        IdOf(email);
        return code;
    }

    public TokenGrant? RedeemCode(string? code, string? clientId, string? redirect)
    {
        if (code == null || !_codes.Remove(code, out var c) || c.Until < DateTime.UtcNow
            || c.ClientId != clientId || c.Redirect != redirect) return null;
        var refresh = "1//" + NewSecret();
        _refreshTokens[refresh] = (clientId, c.Email, c.Scope);
        return new TokenGrant(NewAccess(c.Email), refresh, c.Email, c.Scope);
    }

    public TokenGrant? Refresh(string? refreshToken, string? clientId)
    {
        if (refreshToken == null || !_refreshTokens.TryGetValue(refreshToken, out var r) || r.ClientId != clientId) return null;
        return new TokenGrant(NewAccess(r.Email), null, r.Email, r.Scope);
    }

    private string NewAccess(string email)
    {
        var token = "ya." + NewSecret(32);
        _accessTokens[token] = (email, DateTime.UtcNow.AddSeconds(TokenSeconds));
        return token;
    }

    /// <summary>Revoking an access token or a refresh token ends that grant.</summary>
    public bool Revoke(string? token)
    {
        if (token == null) return false;
        return _accessTokens.Remove(token) | _refreshTokens.Remove(token);
    }

    public string? UserOf(HttpContext ctx)
    {
        var header = ctx.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return _accessTokens.TryGetValue(header[7..].Trim(), out var t) && t.Until > DateTime.UtcNow ? t.Email : null;
    }

    public Item Add(string name, string mimeType, string parent, string owner, byte[] content)
    {
        var now = DateTime.UtcNow;
        var item = new Item
        {
            Id = NewSecret(18), Name = name, MimeType = mimeType, Owner = owner, Content = content,
            Created = now, Modified = now, LastModifyingUser = owner
        };
        item.Parents.Add(parent);
        Items[item.Id] = item;
        return item;
    }

    public void Touch(Item item, string user)
    {
        item.Modified = DateTime.UtcNow;
        item.LastModifyingUser = user;
    }

    /// <summary>The user's role on an item, its own or one inherited from a folder above it.</summary>
    public string? RoleOf(Item item, string user, int depth = 0) =>
        item.Owner.Equals(user, StringComparison.OrdinalIgnoreCase) ? "owner"
        : item.Permissions.FirstOrDefault(p => p.Email.Equals(user, StringComparison.OrdinalIgnoreCase))?.Role
          ?? (depth > 64 ? null : item.Parents.Select(p => Items.TryGetValue(p, out var parent) ? RoleOf(parent, user, depth + 1) : null)
              .FirstOrDefault(r => r != null));

    public bool CanRead(Item item, string user) => RoleOf(item, user) != null;
    public bool CanWrite(Item item, string user) => RoleOf(item, user) is "owner" or "writer";

    public bool CanWriteInto(string folderId, string user) =>
        folderId == Root || Items.TryGetValue(folderId, out var f) && f.IsFolder && !f.Trashed && CanWrite(f, user);

    public bool SharedWith(Item item, string user) =>
        !item.Owner.Equals(user, StringComparison.OrdinalIgnoreCase)
        && item.Permissions.Any(p => p.Email.Equals(user, StringComparison.OrdinalIgnoreCase));

    public IEnumerable<Item> Children(string folderId, string user) =>
        Items.Values.Where(i => !i.Trashed && i.Parents.Contains(folderId) && CanRead(i, user)
                                && (folderId != Root || i.Owner.Equals(user, StringComparison.OrdinalIgnoreCase)));

    public IEnumerable<Permission> AllPermissions(Item item) =>
        new[] { new Permission(IdOf(item.Owner), "user", "owner", item.Owner) }.Concat(item.Permissions);

    /// <summary>A file in the v2 shape; owners as a list.</summary>
    public JsonObject Json(Item item, string user)
    {
        var owner = new JsonObject { ["kind"] = "drive#user", ["displayName"] = item.Owner.Split('@')[0], ["emailAddress"] = item.Owner };
        var json = new JsonObject
        {
            ["kind"] = "drive#file",
            ["id"] = item.Id,
            ["title"] = item.Name,
            ["mimeType"] = item.MimeType,
            ["createdDate"] = item.Created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
            ["modifiedDate"] = item.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
            ["parents"] = new JsonArray(item.Parents.Select(p => (JsonNode)new JsonObject
                { ["id"] = p, ["isRoot"] = p == Root }).ToArray()),
            ["labels"] = new JsonObject { ["trashed"] = item.Trashed, ["starred"] = false },
            ["shared"] = item.Permissions.Count > 0,
            ["userPermission"] = new JsonObject { ["role"] = RoleOf(item, user), ["type"] = "user" },
            ["lastModifyingUserName"] = item.LastModifyingUser.Split('@')[0],
            ["owners"] = new JsonArray(owner)
        };
        if (!item.IsFolder)
        {
            json["fileSize"] = item.Content.Length.ToString();
            var ext = Path.GetExtension(item.Name);
            if (ext.Length > 1) json["fileExtension"] = ext[1..];
        }
        return json;
    }
}

/// <summary>
/// The Drive search language, as far as listings use it: clauses 'x' in parents, trashed, sharedWithMe,
/// starred, name/title and mimeType with = or !=, joined by and, or, not and parentheses.
/// </summary>
public static class DriveQuery
{
    public static Func<Item, bool> Parse(string? q, DriveStore store, string user)
    {
        if (string.IsNullOrWhiteSpace(q)) return _ => true;
        var tokens = System.Text.RegularExpressions.Regex.Matches(q, @"\(|\)|'(?:[^'\\]|\\.)*'|!=|=|[A-Za-z_]+|\S")
            .Select(m => m.Value).ToList();
        var pos = 0;
        string? Peek() => pos < tokens.Count ? tokens[pos] : null;
        string Next() => pos < tokens.Count ? tokens[pos++] : throw new FormatException();
        string Literal(string t) => t.Length >= 2 && t[0] == '\'' ? t[1..^1].Replace("\\'", "'") : throw new FormatException();

        Func<Item, bool> Or()
        {
            var left = And();
            while (Peek()?.ToLowerInvariant() == "or") { Next(); var l = left; var r = And(); left = i => l(i) || r(i); }
            return left;
        }
        Func<Item, bool> And()
        {
            var left = Unary();
            while (Peek()?.ToLowerInvariant() == "and") { Next(); var l = left; var r = Unary(); left = i => l(i) && r(i); }
            return left;
        }
        Func<Item, bool> Unary()
        {
            var t = Next();
            if (t.ToLowerInvariant() == "not") { var inner = Unary(); return i => !inner(i); }
            if (t == "(") { var inner = Or(); if (Next() != ")") throw new FormatException(); return inner; }
            if (t.StartsWith('\''))
            {
                var value = Literal(t);
                if (Next().ToLowerInvariant() != "in" || Next() != "parents") throw new FormatException();
                return i => i.Parents.Contains(value) && (value != DriveStore.Root || i.Owner.Equals(user, StringComparison.OrdinalIgnoreCase));
            }
            var op = Next();
            if (op is not ("=" or "!=")) throw new FormatException();
            var raw = Next();
            Func<Item, bool> clause;
            if (t is "trashed" or "starred" or "sharedWithMe")
            {
                var flag = Bool(raw);
                clause = t switch
                {
                    "trashed" => i => i.Trashed == flag,
                    "starred" => _ => !flag,
                    _ => i => store.SharedWith(i, user) == flag
                };
            }
            else
            {
                var text = Literal(raw);
                clause = t switch
                {
                    "name" or "title" => i => i.Name == text,
                    "mimeType" => i => i.MimeType == text,
                    _ => throw new FormatException()
                };
            }
            return op == "=" ? clause : i => !clause(i);
        }
        static bool Bool(string raw) => raw switch { "true" => true, "false" => false, _ => throw new FormatException() };

        var result = Or();
        if (pos != tokens.Count) throw new FormatException();
        return result;
    }
}
