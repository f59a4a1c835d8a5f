using System.Net;
using System.Net.Http.Headers;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace SELSAVIA.NextcloudGateway;

/// <summary>
///     The translation of a client's request into a leg of the Nuage service, then of the leg's
///     answer back into what the client receives.
/// </summary>
internal static class RelayTools {
    /// <summary>
    ///     Turn the request of a client account into a request of the Nuage service.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         The HTTP body is streamed, never buffered.
    ///     </para>
    /// </remarks>
    public static HttpRequestMessage ToNuage (HttpRequest request) {
        HttpRequestMessage message =
            new(new HttpMethod(request.Method), new Uri(request.Path.ToUriComponent() + request.QueryString.ToUriComponent(), UriKind.Relative));
        // A request with neither a positive Content-Length nor a Transfer-Encoding gets no
        // content, so the leg sends no body.
        if (HasBody(request))
            message.Content = new StreamContent(request.Body);
        // Headers the content cannot take exist only once content is set, so headers are copied
        // after the body is attached.
        CopyHeaders(request.Headers, message, LegHeaders);
        return message;
    }

    /// <summary>
    ///     Turn a GET of a client into the <em> full </em> read of the resource : the Range header
    ///     is not forwarded.
    /// </summary>
    public static HttpRequestMessage WholeReadOf (HttpRequest request) {
        HttpRequestMessage message = ToNuage(request);
        // Without the Range header the service returns the whole resource, whatever slice the
        // client asked for.
        message.Headers.Remove(HeaderNames.Range);
        return message;
    }

    /// <summary>A depth-limited PROPFIND, to learn the protection of a resource.</summary>
    public static HttpRequestMessage PropfindOf (string path) {
        HttpRequestMessage message = new(new HttpMethod("PROPFIND"), new Uri(path, UriKind.Relative));
        // Depth 0 keeps the answer to the resource alone, without its children.
        message.Headers.TryAddWithoutValidation("Depth", "0");
        return message;
    }

    /// <summary>
    ///     Turn a client's upload into what the Nuage service receives : the request headers are
    ///     carried over, save the length and move headers, the content is the already prepared
    ///     <paramref name="content"/>, announced with <paramref name="length"/>.
    /// </summary>
    public static HttpRequestMessage PutOf (HttpRequest request, string path, Stream content, long length) {
        HttpRequestMessage message = new(HttpMethod.Put, new Uri(path, UriKind.Relative));
        message.Content = new StreamContent(content);
        // The client's length would describe the content before it was prepared, so it is excluded
        // and replaced by the length given.
        CopyHeaders(request.Headers, message, LegHeaders, DepositExcludedHeaders);
        message.Content.Headers.ContentLength = length;
        return message;
    }

    /// <summary>Relay an answer of the Nuage service to the client.</summary>
    public static async Task ToClientAsync (HttpResponseMessage answer, HttpResponse response,
                                            CancellationToken cancellationToken) {

        HeadersToClient(answer, response);
        await answer.Content.CopyToAsync(response.Body, cancellationToken);
    }

    /// <summary>Relay an answer of the Nuage service to the client, with a body prepared beforehand.</summary>
    /// <remarks>
    ///     <para>
    ///         The Content-Length is reset : the body is sent chunked.
    ///     </para>
    /// </remarks>
    public static async Task ToClientAsync (HttpResponseMessage answer, XDocument body,
                                            HttpResponse response, CancellationToken cancellationToken) {

        HeadersToClient(answer, response);
        // The rewritten document differs in length from the service's body, so keeping the
        // service's Content-Length would announce a wrong size.
        response.ContentLength = null;
        await body.SaveAsync(response.Body, SaveOptions.DisableFormatting, cancellationToken);
    }

    /// <summary>Copy the status and the headers of an answer of the Nuage service onto a client response.</summary>
    public static void HeadersToClient (HttpResponseMessage answer, HttpResponse response) {
        response.StatusCode = (int)answer.StatusCode;
        // Leg headers are skipped, so credentials, cookies and connection headers of the service
        // never reach the client.
        CopyHeaders(answer.Headers, response);
        CopyHeaders(answer.Content.Headers, response);
    }

    /// <summary>The <paramref name="body"/> as an XML document.</summary>
    public static XDocument DocumentOf (byte[] body) {
        using MemoryStream stream = new(body);
        return XDocument.Load(stream);
    }

    /// <summary>Answer a transient failure, which the client retries : 503 with Retry-After.</summary>
    public static void WriteUnavailable (HttpResponse response) {
        response.StatusCode = StatusCodes.Status503ServiceUnavailable;
        response.Headers.RetryAfter = RetryAfterSeconds;
    }

    /// <summary>Whether a leg's answer refuses the credential.</summary>
    public static bool IsCredentialRefusal (HttpResponseMessage answer) =>
        CredentialRefusals.Contains(answer.StatusCode);

    private static void CopyHeaders (IHeaderDictionary headers, HttpRequestMessage message,
                                     params HashSet<string>[] excluded) {

        foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> header in headers) {
            if (IsExcluded(header.Key, excluded))
                continue;
            // A header the request headers refuse, such as a content header, goes to the content
            // instead; without content it is dropped.
            if (!message.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value))
                message.Content?.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value);
        }
    }

    private static bool IsExcluded (string header, HashSet<string>[] excluded) {
        foreach (HashSet<string> set in excluded) {
            if (set.Contains(header))
                return true;
        }
        return false;
    }

    private static void CopyHeaders (HttpHeaders headers, HttpResponse response) {
        foreach (KeyValuePair<string, IEnumerable<string>> header in headers) {
            if (LegHeaders.Contains(header.Key))
                continue;
            // A header present in both the answer and its content takes the content's value, as
            // content headers are copied last.
            response.Headers[header.Key] = header.Value.ToArray();
        }
    }

    private static bool HasBody (HttpRequest request) =>
        request.ContentLength > 0 || request.Headers.TransferEncoding.Count > 0;

    /// <summary>
    /// Compared without case, as header names are case-insensitive; these headers belong to one
    /// connection or carry credentials, and are never carried across.
    /// </summary>
    private static readonly HashSet<string> LegHeaders = new(StringComparer.OrdinalIgnoreCase) {
        HeaderNames.Host, HeaderNames.Authorization, HeaderNames.Connection, HeaderNames.KeepAlive,
        HeaderNames.TransferEncoding, HeaderNames.TE,
        HeaderNames.Trailer, HeaderNames.Upgrade, HeaderNames.ProxyAuthorization,
        HeaderNames.ProxyAuthenticate, HeaderNames.ProxyConnection, HeaderNames.Expect,
        HeaderNames.WWWAuthenticate, HeaderNames.SetCookie, HeaderNames.Cookie
    };

    /// <summary>
    /// Excluded only from uploads, on top of the leg headers: the prepared content comes with its
    /// own length, and move headers do not apply to a PUT.
    /// </summary>
    private static readonly HashSet<string> DepositExcludedHeaders = new(StringComparer.OrdinalIgnoreCase) {
        HeaderNames.ContentLength, "Destination", "Overwrite", "OC-Total-Length",
    };

    /// <summary>
    /// Both 401 and 407 count as a refused credential.
    /// </summary>
    private static readonly HashSet<HttpStatusCode> CredentialRefusals = [HttpStatusCode.Unauthorized,
                                                                          HttpStatusCode.ProxyAuthenticationRequired];

    /// <summary>
    /// Sent as the Retry-After value in seconds.
    /// </summary>
    private const string RetryAfterSeconds = "30";
}
