// Stand-in for the unavailable WebDAVClient package: a small working WebDAV client over HttpClient
// (PROPFIND, GET, PUT, MKCOL, MOVE, DELETE with Basic authentication), only the members the Nextcloud
// drive client calls.
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using WebDAVClient.Model;

namespace WebDAVClient
{
    public class Client : IClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly HttpMethod Propfind = new HttpMethod("PROPFIND");
        private static readonly HttpMethod Mkcol = new HttpMethod("MKCOL");
        private static readonly HttpMethod Move = new HttpMethod("MOVE");
        private static readonly XNamespace Dav = "DAV:";

        private const string PropfindBody =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><d:propfind xmlns:d=\"DAV:\"><d:prop>" +
            "<d:displayname/><d:creationdate/><d:getlastmodified/><d:resourcetype/><d:getcontenttype/><d:getcontentlength/>" +
            "</d:prop></d:propfind>";

        private readonly NetworkCredential _credential;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public string Server { get; set; }
        public string BasePath { get; set; } = "/";

        public Client(NetworkCredential credential = null)
        {
            _credential = credential;
        }

        public void SetProperties(Dictionary<string, string> properties)
        {
            foreach (var property in properties)
                _properties[property.Key] = property.Value;
        }

        public async Task<IEnumerable<Item>> ListAsync(string path = "/", int? depth = 1)
        {
            Uri uri = GetUri(path);
            List<Item> items = await PropfindAsync(uri, depth);
            // The reply also describes the listed folder itself; only its entries are returned.
            return items.Where(x => !SamePath(GetUri(x.Href), uri)).ToList();
        }

        public async Task<Item> GetFolder(string path = "/")
        {
            return (await PropfindAsync(GetUri(path), 0)).FirstOrDefault();
        }

        public async Task<Item> GetFile(string path = "/")
        {
            return (await PropfindAsync(GetUri(path), 0)).FirstOrDefault();
        }

        public async Task<Stream> DownloadFile(string remoteFilePath, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await SendAsync(HttpMethod.Get, GetUri(remoteFilePath), null, null, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            EnsureSuccess(response, remoteFilePath);
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        public async Task<bool> Upload(string remoteFilePath, Stream content, string name)
        {
            Uri uri = GetUri(Combine(remoteFilePath, name));
            HttpResponseMessage response = await SendAsync(HttpMethod.Put, uri, new StreamContent(content));
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CreateDir(string remotePath, string name)
        {
            HttpResponseMessage response = await SendAsync(Mkcol, GetUri(Combine(remotePath, name)));
            return response.IsSuccessStatusCode;
        }

        public async Task DeleteFile(string path = "/")
        {
            HttpResponseMessage response = await SendAsync(HttpMethod.Delete, GetUri(path));
            EnsureSuccess(response, path);
        }

        public Task<bool> MoveFolder(string srcFolderPath, string dstFolderPath)
        {
            return MoveAsync(srcFolderPath, dstFolderPath);
        }

        public Task<bool> MoveFile(string srcFilePath, string dstFilePath)
        {
            return MoveAsync(srcFilePath, dstFilePath);
        }

        private async Task<bool> MoveAsync(string source, string destination)
        {
            var headers = new Dictionary<string, string> { { "Destination", GetUri(destination).AbsoluteUri } };
            HttpResponseMessage response = await SendAsync(Move, GetUri(source), null, headers);
            return response.IsSuccessStatusCode;
        }

        private async Task<List<Item>> PropfindAsync(Uri uri, int? depth)
        {
            var headers = new Dictionary<string, string> { { "Depth", depth?.ToString() ?? "infinity" } };
            var body = new StringContent(PropfindBody, Encoding.UTF8, "application/xml");
            HttpResponseMessage response = await SendAsync(Propfind, uri, body, headers);
            EnsureSuccess(response, uri.AbsolutePath);

            XDocument document = XDocument.Parse(await response.Content.ReadAsStringAsync());
            return document.Descendants(Dav + "response").Select(ParseItem).ToList();
        }

        private static Item ParseItem(XElement response)
        {
            string href = response.Element(Dav + "href")?.Value;
            // Only the properties the server found (status 200) are read.
            var props = response.Elements(Dav + "propstat")
                .Where(x => (x.Element(Dav + "status")?.Value ?? "").Contains(" 200 "))
                .SelectMany(x => x.Elements(Dav + "prop").Elements())
                .ToList();
            string Prop(string name) => props.FirstOrDefault(x => x.Name == Dav + name)?.Value;

            var item = new Item
            {
                Href = href,
                DisplayName = Prop("displayname"),
                ContentType = Prop("getcontenttype"),
                IsCollection = props.Any(x => x.Name == Dav + "resourcetype" && x.Element(Dav + "collection") != null),
                CreationDate = DateTime.TryParse(Prop("creationdate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime created) ? created : null,
                LastModified = DateTime.TryParse(Prop("getlastmodified"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime modified) ? modified : null,
                ContentLength = long.TryParse(Prop("getcontentlength"), out long length) ? length : null
            };
            // Servers that give no display name are named by the last segment of the href.
            if (string.IsNullOrEmpty(item.DisplayName) && href != null)
                item.DisplayName = Uri.UnescapeDataString(href.TrimEnd('/').Split('/').Last());
            return item;
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri uri, HttpContent content = null,
            Dictionary<string, string> headers = null, HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(method, uri) { Content = content };
            // Only Basic is sent, on every request; the package hands the credential to its
            // HttpClientHandler, which can also answer other schemes the server asks for.
            if (_credential != null)
            {
                string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(_credential.UserName + ":" + _credential.Password));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
            }
            foreach (var header in _properties.Concat(headers ?? new Dictionary<string, string>()))
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return await Http.SendAsync(request, completion, cancellationToken);
        }

        /// <summary>
        /// A full http(s) URL is used as it is; a path already under BasePath (an item's href) is appended to
        /// Server; any other path is taken relative to BasePath.
        /// </summary>
        private Uri GetUri(string path)
        {
            path ??= "";
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return new Uri(path);
            string basePath = "/" + (BasePath ?? "").Trim('/');
            if (!(path.TrimEnd('/') + "/").StartsWith(basePath.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                path = Combine(basePath, path);
            // Paths joined by callers may carry a doubled separator.
            while (path.Contains("//"))
                path = path.Replace("//", "/");
            return new Uri(Server.TrimEnd('/') + "/" + path.TrimStart('/'));
        }

        private static string Combine(string folder, string name)
        {
            return (folder ?? "").TrimEnd('/') + "/" + (name ?? "").TrimStart('/');
        }

        private static bool SamePath(Uri a, Uri b)
        {
            return string.Equals(Uri.UnescapeDataString(a.AbsolutePath).TrimEnd('/'), Uri.UnescapeDataString(b.AbsolutePath).TrimEnd('/'), StringComparison.Ordinal);
        }

        private static void EnsureSuccess(HttpResponseMessage response, string path)
        {
            // Failures throw HttpRequestException with the status code, where the package throws
            // its own WebDAVException.
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException("WebDAV request on " + path + " failed: " + (int)response.StatusCode + " " + response.StatusCode, null, response.StatusCode);
        }
    }
}
