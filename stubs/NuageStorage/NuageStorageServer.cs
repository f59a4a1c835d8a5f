// Stand-in for the account's Nuage storage behind the Nextcloud gateway's relay: a small WebDAV
// server on loopback that keeps its files in a folder. It answers PROPFIND (depth 0 and 1, with the
// dead properties set by PROPPATCH, such as the http://nu4ge.org/ns ones the gateway reads), GET,
// HEAD, PUT, MKCOL, MOVE and DELETE, under HTTP Basic with one login and password. The URL path maps
// onto the folder as it is, and the login's home /remote.php/dav/files/{login}/ exists from the start.
// A protected file, stored under its protected name (.nuage), also answers under its plain name, and a
// file put into a folder that has http://nu4ge.org/ns properties gets that folder's ones.
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NuageStorage;

public sealed class NuageStorageServer : IAsyncDisposable
{
    private static readonly XNamespace Dav = "DAV:";
    private static readonly XNamespace OwnCloud = "http://owncloud.org/ns";
    private static readonly XNamespace Nuage = "http://nu4ge.org/ns";
    private const string PropsSuffix = ".props";
    private const string ProtectedSuffix = ".nuage";

    private readonly string _root;
    private readonly string _login;
    private readonly string _password;
    private WebApplication? _app;

    public NuageStorageServer(string root, string login, string password)
    {
        _root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
        _login = login;
        _password = password;
    }

    public Uri? Address { get; private set; }

    public async Task StartAsync(int port)
    {
        Directory.CreateDirectory(Path.Combine(_root, "remote.php", "dav", "files", _login));
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, port);
            kestrel.Limits.MaxRequestBodySize = null;
        });
        _app = builder.Build();
        _app.Run(HandleAsync);
        await _app.StartAsync();
        Address = new Uri(_app.Services.GetRequiredService<IServer>().Features
            .Get<IServerAddressesFeature>()!.Addresses.First());
    }

    public Task WaitForShutdownAsync() => _app!.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        if (_app is not null)
            await _app.DisposeAsync();
    }

    private async Task HandleAsync(HttpContext context)
    {
        HttpRequest request = context.Request;
        HttpResponse response = context.Response;
        if (!IsAuthorized(request))
        {
            response.StatusCode = StatusCodes.Status401Unauthorized;
            response.Headers.WWWAuthenticate = "Basic realm=\"Nuage storage\"";
            return;
        }
        string? full = LocalPathOf(request.Path.Value ?? "/");
        if (full is null)
        {
            response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        if (!Exists(full) && File.Exists(full + ProtectedSuffix))
            full += ProtectedSuffix;
        switch (request.Method.ToUpperInvariant())
        {
            case "PROPFIND": await PropfindAsync(context, full); break;
            case "PROPPATCH": await ProppatchAsync(context, full); break;
            case "GET":
            case "HEAD": await GetAsync(context, full); break;
            case "PUT": await PutAsync(context, full); break;
            case "MKCOL": Mkcol(response, full); break;
            case "DELETE": Delete(response, full); break;
            case "MOVE": Move(request, response, full); break;
            default: response.StatusCode = StatusCodes.Status405MethodNotAllowed; break;
        }
    }

    private bool IsAuthorized(HttpRequest request)
    {
        string header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return false;
        try
        {
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
            return pair == _login + ":" + _password;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    /// <summary>The file or folder a URL path names, or null for a path that would leave the folder.</summary>
    private string? LocalPathOf(string path)
    {
        string[] segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segments.Any(s => s is "." or ".." || s.Contains('\\')))
            return null;
        return segments.Length == 0 ? _root : Path.Combine([_root, .. segments]);
    }

    private string PropsFileOf(string full) => full == _root
        ? Path.Combine(_root, PropsSuffix)
        : Path.Combine(Path.GetDirectoryName(full)!, "." + Path.GetFileName(full) + PropsSuffix);

    private static bool IsPropsFile(string name) => name.StartsWith('.') && name.EndsWith(PropsSuffix, StringComparison.Ordinal);

    private static bool Exists(string full) => File.Exists(full) || Directory.Exists(full);

    /// <summary>
    /// The request body is never read, so every response carries all live and stored properties,
    /// where a WebDAV server returns only the ones asked for and reports the rest as not found.
    /// </summary>
    private async Task PropfindAsync(HttpContext context, string full)
    {
        if (!Exists(full))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        string href = context.Request.Path.ToUriComponent();
        bool isFolder = Directory.Exists(full);
        if (isFolder && !href.EndsWith('/'))
            href += "/";
        XElement multistatus = new(Dav + "multistatus",
            new XAttribute(XNamespace.Xmlns + "d", Dav.NamespaceName),
            new XAttribute(XNamespace.Xmlns + "oc", OwnCloud.NamespaceName),
            ResponseOf(href, full));
        if (isFolder && context.Request.Headers["Depth"].ToString() != "0")
        {
            foreach (string child in Directory.EnumerateFileSystemEntries(full).Order())
            {
                string name = Path.GetFileName(child);
                if (IsPropsFile(name))
                    continue;
                multistatus.Add(ResponseOf(href + Uri.EscapeDataString(name) + (Directory.Exists(child) ? "/" : ""), child));
            }
        }
        context.Response.StatusCode = StatusCodes.Status207MultiStatus;
        context.Response.ContentType = "application/xml; charset=utf-8";
        await new XDocument(multistatus).SaveAsync(context.Response.Body, SaveOptions.DisableFormatting, context.RequestAborted);
    }

    private XElement ResponseOf(string href, string full)
    {
        FileSystemInfo info = Directory.Exists(full) ? new DirectoryInfo(full) : new FileInfo(full);
        XElement prop = new(Dav + "prop",
            new XElement(Dav + "getlastmodified", info.LastWriteTimeUtc.ToString("R", CultureInfo.InvariantCulture)),
            new XElement(Dav + "getetag", ETagOf(info)));
        if (info is FileInfo file)
        {
            prop.Add(new XElement(Dav + "resourcetype"),
                new XElement(Dav + "getcontentlength", file.Length),
                new XElement(Dav + "getcontenttype", "application/octet-stream"),
                new XElement(OwnCloud + "size", file.Length));
        }
        else
        {
            prop.Add(new XElement(Dav + "resourcetype", new XElement(Dav + "collection")));
        }
        prop.Add(LoadProps(full).Elements());
        return new XElement(Dav + "response",
            new XElement(Dav + "href", href),
            new XElement(Dav + "propstat", prop, new XElement(Dav + "status", "HTTP/1.1 200 OK")));
    }

    private static string ETagOf(FileSystemInfo info) =>
        "\"" + info.LastWriteTimeUtc.Ticks.ToString("x") + (info is FileInfo f ? "-" + f.Length.ToString("x") : "") + "\"";

    private XElement LoadProps(string full)
    {
        string props = PropsFileOf(full);
        return File.Exists(props) ? XElement.Load(props) : new XElement("props");
    }

    private async Task ProppatchAsync(HttpContext context, string full)
    {
        if (!Exists(full))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        XDocument update = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
        XElement props = LoadProps(full);
        XElement done = new(Dav + "prop");
        foreach (XElement action in update.Root?.Elements() ?? [])
        {
            foreach (XElement property in action.Elements(Dav + "prop").Elements())
            {
                props.Elements(property.Name).Remove();
                if (action.Name == Dav + "set")
                    props.Add(property);
                done.Add(new XElement(property.Name));
            }
        }
        props.Save(PropsFileOf(full));
        context.Response.StatusCode = StatusCodes.Status207MultiStatus;
        context.Response.ContentType = "application/xml; charset=utf-8";
        await new XDocument(new XElement(Dav + "multistatus",
            new XElement(Dav + "response",
                new XElement(Dav + "href", context.Request.Path.ToUriComponent()),
                new XElement(Dav + "propstat", done, new XElement(Dav + "status", "HTTP/1.1 200 OK")))))
            .SaveAsync(context.Response.Body, SaveOptions.DisableFormatting, context.RequestAborted);
    }

    private static async Task GetAsync(HttpContext context, string full)
    {
        if (Directory.Exists(full))
            return;
        if (!File.Exists(full))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        FileInfo file = new(full);
        await Results.File(full, "application/octet-stream", lastModified: file.LastWriteTimeUtc,
            entityTag: new Microsoft.Net.Http.Headers.EntityTagHeaderValue(ETagOf(file)),
            enableRangeProcessing: true).ExecuteAsync(context);
    }

    /// <summary>
    /// If-Match and If-None-Match are not checked here, nor on MOVE and DELETE, where a WebDAV
    /// server answers 412 when such a condition fails.
    /// </summary>
    private async Task PutAsync(HttpContext context, string full)
    {
        if (Directory.Exists(full))
        {
            context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
            return;
        }
        if (!Directory.Exists(Path.GetDirectoryName(full)))
        {
            context.Response.StatusCode = StatusCodes.Status409Conflict;
            return;
        }
        bool existed = File.Exists(full);
        await using (FileStream output = File.Create(full))
        {
            await context.Request.Body.CopyToAsync(output, context.RequestAborted);
        }
        XElement[] protection = [.. LoadProps(Path.GetDirectoryName(full)!).Elements().Where(p => p.Name.Namespace == Nuage)];
        if (protection.Length > 0)
            new XElement("props", protection).Save(PropsFileOf(full));
        context.Response.Headers.ETag = ETagOf(new FileInfo(full));
        context.Response.StatusCode = existed ? StatusCodes.Status204NoContent : StatusCodes.Status201Created;
    }

    private static void Mkcol(HttpResponse response, string full)
    {
        if (Exists(full))
            response.StatusCode = StatusCodes.Status405MethodNotAllowed;
        else if (!Directory.Exists(Path.GetDirectoryName(full)))
            response.StatusCode = StatusCodes.Status409Conflict;
        else
        {
            Directory.CreateDirectory(full);
            response.StatusCode = StatusCodes.Status201Created;
        }
    }

    private void Delete(HttpResponse response, string full)
    {
        if (!Exists(full))
        {
            response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        Remove(full);
        response.StatusCode = StatusCodes.Status204NoContent;
    }

    private void Remove(string full)
    {
        if (Directory.Exists(full))
            Directory.Delete(full, recursive: true);
        else
            File.Delete(full);
        File.Delete(PropsFileOf(full));
    }

    private void Move(HttpRequest request, HttpResponse response, string full)
    {
        string? target = Uri.TryCreate(request.Headers["Destination"].ToString(), UriKind.Absolute, out Uri? destination)
            ? LocalPathOf(Uri.UnescapeDataString(destination.AbsolutePath))
            : null;
        if (target is null || target == _root)
        {
            response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        if (!Exists(full))
        {
            response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        bool existed = Exists(target);
        if (existed && request.Headers["Overwrite"].ToString() is "F" or "f")
        {
            response.StatusCode = StatusCodes.Status412PreconditionFailed;
            return;
        }
        if (!Directory.Exists(Path.GetDirectoryName(target)))
        {
            response.StatusCode = StatusCodes.Status409Conflict;
            return;
        }
        if (existed)
            Remove(target);
        if (Directory.Exists(full))
            Directory.Move(full, target);
        else
            File.Move(full, target);
        if (File.Exists(PropsFileOf(full)))
            File.Move(PropsFileOf(full), PropsFileOf(target));
        response.StatusCode = existed ? StatusCodes.Status204NoContent : StatusCodes.Status201Created;
    }
}
