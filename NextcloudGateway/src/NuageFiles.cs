using BrireBex.Nuage;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SELSAVIA.NextcloudGateway;

/// <summary>
/// How Nuage answers in files/{user}/{path}. Everything except a read
/// of a protected file goes through untouched. A read of one is held
/// back to learn the nature of its content, read without Range, and
/// decrypted.
///
/// A write into a collection is classified by the collection it lands
/// in. One into a protected space is encrypted before it leaves the
/// gateway, with the provider of that space, and deposited under its
/// protected name.
/// </summary>
internal sealed class NuageFiles
{
    /// <summary>
    /// Size of the buffer used to copy decrypted content to the client, 80 KiB.
    /// </summary>
    private const int CopyBufferSize = 80 * 1024;

    private readonly INuageRelay _relay;
    private readonly IProtectedContent _content;
    private readonly GatewayWorkspace _workspace;
    private readonly ILogger _logger;

    public NuageFiles(INuageRelay relay, IProtectedContent content, GatewayWorkspace workspace, ILogger logger)
    {
        _relay = relay;
        _content = content;
        _workspace = workspace;
        _logger = logger;
    }

    /// <summary>
    /// Everything that is honoured as it comes.
    /// </summary>
    public async Task RelayAsync(HttpContext context, GatewayAccount account)
    {
        using var message = RelayTools.ToNuage(context.Request);
        using var answer = await SendAsync(context, account, message);
        if (answer is null)
        {
            return;
        }
        await RelayTools.ToClientAsync(answer, context.Response, context.RequestAborted);
    }

    /// <summary>
    /// A listing. When no protected property appears in clear, the body
    /// goes to the client as it came; otherwise the parsed document is
    /// handed on.
    /// </summary>
    public async Task ListAsync(HttpContext context, GatewayAccount account)
    {
        using var message = RelayTools.ToNuage(context.Request);
        using var answer = await SendAsync(context, account, message);
        if (answer is null)
        {
            return;
        }
        if (answer.StatusCode != System.Net.HttpStatusCode.MultiStatus)
        {
            await RelayTools.ToClientAsync(answer, context.Response, context.RequestAborted);
            return;
        }
        var body = await answer.Content.ReadAsByteArrayAsync(context.RequestAborted);
        var document = RelayTools.DocumentOf(body);
        // The unchanged bytes are forwarded, so a listing with nothing to hide is not
        // reserialized.
        if (!NuageProperties.PresentInClear(document))
        {
            RelayTools.HeadersToClient(answer, context.Response);
            await context.Response.Body.WriteAsync(body, context.RequestAborted);
            return;
        }
        await RelayTools.ToClientAsync(answer, document, context.Response, context.RequestAborted);
    }

    /// <summary>
    /// A read. The item is described first, and only a protected one is
    /// held back. Held back means read without Range, whatever the
    /// client asked.
    /// </summary>
    public async Task ReadAsync(HttpContext context, GatewayAccount account)
    {
        var file = await DescribeAsync(context, account, context.Request.Path.ToUriComponent());
        if (file is null)
        {
            return;
        }
        // Unprotected items and collections are passed through with a second, unaltered request,
        // so the client's Range and other headers are kept.
        if (file.Protection is null || file.Protection.IsCollection)
        {
            await RelayAsync(context, account);
            return;
        }
        // Decryption needs the whole protected content, so any Range the client sent is dropped
        // here.
        using var message = RelayTools.WholeReadOf(context.Request);
        using var answer = await SendAsync(context, account, message);
        if (answer is null)
        {
            return;
        }
        if (!answer.IsSuccessStatusCode)
        {
            await RelayTools.ToClientAsync(answer, context.Response, context.RequestAborted);
            return;
        }
        await DecryptAsync(context, answer, file.Protection);
    }

    /// <summary>A write, read from the client's request body.</summary>
    public Task WriteAsync(HttpContext context, GatewayAccount account)
    {
        var request = context.Request;
        // A missing Content-Length is passed on as zero.
        return WriteAsync(context, account, request.Path.ToUriComponent(), request.Body, request.ContentLength ?? 0L);
    }

    /// <summary>
    /// A write of a file, classified by the nature of the collection it
    /// lands in.
    /// </summary>
    public async Task WriteAsync(HttpContext context, GatewayAccount account, string path, Stream content, long length)
    {
        // The parent's description decides the write. A 404 or other answer about the parent goes
        // to the client and ends the write.
        var file = await DescribeAsync(context, account, ParentOf(path));
        if (file is null)
        {
            return;
        }
        if (file.Protection is null)
        {
            await DepositAsync(context, account, path, content, length);
            return;
        }

        var spaceId = file.Protection.SpaceId;
        // The ciphertext is staged in a workspace file so its full length is known before the PUT
        // starts, and so a refusal can still answer 403 before any byte reaches the server.
        var encrypted = _workspace.NewFile();
        try
        {
            using (var output = File.Create(encrypted))
            {
                // A false result means the space takes no deposit now, which is not an error.
                // Nothing is sent to the server in that case.
                if (!await _content.EncryptAsync(account.Id, spaceId, file.Protection.Provider, content, output, context.RequestAborted))
                {
                    _logger.LogInformation("Deposit refused: encrypted space {SpaceId} takes no deposit now", spaceId);
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                    return;
                }
            }
            using var input = File.OpenRead(encrypted);
            // The deposit goes under the protected name of the path, with the staged ciphertext's
            // length.
            var status = await DepositAsync(context, account, NuageTools.Protected(path), input, input.Length);
            // A conflict on the deposit is reported back to the content store for this space,
            // after the server's answer has already gone to the client.
            if (status == System.Net.HttpStatusCode.Conflict)
            {
                await _content.RefusedAsync(account.Id, spaceId);
            }
        }
        finally
        {
            // Runs on every path, including refusal, failure and cancellation, so no staged
            // ciphertext outlives the request.
            File.Delete(encrypted);
        }
    }

    private async Task<System.Net.HttpStatusCode?> DepositAsync(HttpContext context, GatewayAccount account, string path, Stream content, long length)
    {
        using var message = RelayTools.PutOf(context.Request, path, content, length);
        using var answer = await SendAsync(context, account, message);
        if (answer is null)
        {
            return null;
        }
        await RelayTools.ToClientAsync(answer, context.Response, context.RequestAborted);
        return answer.StatusCode;
    }

    private async Task DecryptAsync(HttpContext context, System.Net.Http.HttpResponseMessage answer, NuageProtection protection)
    {
        using var protectedContent = await answer.Content.ReadAsStreamAsync(context.RequestAborted);
        var buffer = new byte[CopyBufferSize];
        Stream clear;
        int read;
        try
        {
            clear = await _content.DecryptAsync(protectedContent, context.RequestAborted);
            // The first block is read inside the try so that a failure surfacing on the first read
            // still turns into a 403. Once headers are written, a later failure can no longer
            // change the status.
            read = await clear.ReadAsync(buffer, context.RequestAborted);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogWarning(exception, "Encrypted file not decrypted: {Path}", context.Request.Path);
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return;
        }
        using (clear)
        {
            RelayTools.HeadersToClient(answer, context.Response);
            // The stored length is that of the protected form, so the client is given the plain
            // length instead.
            context.Response.ContentLength = protection.PlainLength;
            while (read > 0)
            {
                await context.Response.Body.WriteAsync(buffer.AsMemory(0, read), context.RequestAborted);
                read = await clear.ReadAsync(buffer, context.RequestAborted);
            }
        }
    }

    private async Task<NuageDescription?> DescribeAsync(HttpContext context, GatewayAccount account, string path)
    {
        using var message = RelayTools.PropfindOf(path);
        using var answer = await SendAsync(context, account, message);
        if (answer is null)
        {
            return null;
        }
        // A non-multistatus answer has already been passed to the client when null is returned, so
        // callers must write nothing more.
        if (answer.StatusCode != System.Net.HttpStatusCode.MultiStatus)
        {
            await RelayTools.ToClientAsync(answer, context.Response, context.RequestAborted);
            return null;
        }
        var body = await answer.Content.ReadAsByteArrayAsync(context.RequestAborted);
        return new NuageDescription(NuageProperties.ProtectionOf(RelayTools.DocumentOf(body)));
    }

    /// <summary>
    /// A credential refusal is treated like no answer. Either way, the unavailable response is
    /// already written when null comes back, so callers must only return.
    /// </summary>
    private async Task<System.Net.Http.HttpResponseMessage?> SendAsync(HttpContext context, GatewayAccount account, HttpRequestMessage message)
    {
        var answer = await _relay.SendAsync(account.Id, message, context.RequestAborted);
        if (answer is not null && RelayTools.IsCredentialRefusal(answer))
        {
            _logger.LogWarning("Nuage refused the credentials of account {AccountId}: {Status}", account.Id, (int)answer.StatusCode);
            answer.Dispose();
            answer = null;
        }
        if (answer is null)
        {
            RelayTools.WriteUnavailable(context.Response);
        }
        return answer;
    }

    /// <summary>
    /// The collection that is asked about. A file is placed by its
    /// parent's nature, never by its own.
    /// </summary>
    private static string ParentOf(string path)
    {
        // Trailing slashes are dropped first so that a collection is placed by its own parent. For
        // example, "/a/b/c.txt" gives "/a/b/" and "/a/b/" gives "/a/". With no slash, the index is
        // -1 and the result is empty. Slicing the untrimmed path is sound because the trimmed
        // string is a prefix of it.
        var trimmed = path.TrimEnd('/');
        var index = trimmed.LastIndexOf('/');
        return path[..(index + 1)];
    }

    /// <summary>What Nuage describes about an item, absent when it is not protected.</summary>
    private sealed record NuageDescription(NuageProtection? Protection);
}
