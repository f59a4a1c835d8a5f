using Microsoft.AspNetCore.Http;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SELSAVIA.NextcloudGateway;

// Chunked uploads. Nuage takes a file whole, so chunks are staged locally in the account workspace
// and the assembled file is written through once all of them have arrived.
internal sealed partial class LocalUploads
{
    /// <summary>
    /// The name is made of letters, so it can never match the chunk number pattern and is skipped
    /// when the chunks are gathered again.
    /// </summary>
    internal const string AssembledFile = "assembled";

    private readonly GatewayWorkspace _workspace;
    private readonly NuageFiles _files;

    /// <summary>
    /// Both tables compare methods ignoring case, so a lower-case verb finds the same step.
    /// </summary>
    private readonly Dictionary<string, UploadStep> _transferSteps;
    private readonly Dictionary<string, UploadStep> _chunkSteps;

    public LocalUploads(GatewayWorkspace workspace, NuageFiles files)
    {
        _workspace = workspace;
        _files = files;

        _transferSteps = new Dictionary<string, UploadStep>(StringComparer.OrdinalIgnoreCase)
        {
            [NextcloudProtocol.MkcolMethod] = BeginAsync,
            [HttpMethods.Delete] = AbandonAsync,
            [NextcloudProtocol.PropfindMethod] = ResumeAsync
        };

        _chunkSteps = new Dictionary<string, UploadStep>(StringComparer.OrdinalIgnoreCase)
        {
            [HttpMethods.Put] = SaveChunkAsync,
            [NextcloudProtocol.MoveMethod] = AssembleAsync
        };
    }

    public async Task HandleAsync(HttpContext context, GatewayAccount account)
    {
        HttpRequest request = context.Request;

        UploadAddress? address = UploadAddress.Of(request.Path.Value!);
        if (address is null)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        // An address without a chunk names the whole transfer; one with a chunk names a part or
        // the ".file" within it.
        var allowed = address.Chunk is null ? _transferSteps : _chunkSteps;
        if (!allowed.TryGetValue(request.Method, out UploadStep? step))
        {
            // A DELETE or PROPFIND names the whole transfer; only a MOVE assembles, and a MOVE names
            // a chunk.
            context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
            return;
        }

        // The folder is derived only from the account and the transfer name, so one account's
        // steps never reach another account's staging folder.
        await step(context, account, address, _workspace.UploadFolder(account, address.Transfer));
    }

    private static Task BeginAsync(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder)
    {
        // This also holds for a transfer that was abandoned and never removed.
        if (Directory.Exists(folder))
        {
            // MKCOL never overwrites an existing transfer.
            context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
            return Task.CompletedTask;
        }

        Directory.CreateDirectory(folder);
        context.Response.StatusCode = StatusCodes.Status201Created;
        return Task.CompletedTask;
    }

    private static Task AbandonAsync(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder)
    {
        Abandon(folder);
        context.Response.StatusCode = StatusCodes.Status204NoContent;
        return Task.CompletedTask;
    }

    private static Task ResumeAsync(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder)
    {
        // A transfer is never listed or resumed, so the folder is dropped and the next attempt
        // starts under a fresh name.
        Abandon(folder);
        context.Response.StatusCode = StatusCodes.Status404NotFound;
        return Task.CompletedTask;
    }

    private static async Task SaveChunkAsync(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder)
    {
        // A chunk arrives under a transfer the client opened; without the transfer there is nothing
        // to stage it into.
        if (!Directory.Exists(folder) || !ChunkNumberPattern().IsMatch(address.Chunk!))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        // A chunk sent again under the same number replaces the earlier copy.
        await using (FileStream stream = File.Create(Path.Combine(folder, address.Chunk!)))
        {
            await context.Request.Body.CopyToAsync(stream, context.RequestAborted);
        }

        context.Response.StatusCode = StatusCodes.Status201Created;
    }

    private async Task AssembleAsync(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder)
    {
        // Only the transfer's ".file" is moved; it stands for all of its chunks assembled whole.
        if (address.Chunk != NextcloudProtocol.AssembledChunk)
        {
            context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
            return;
        }

        // The destination must name a file under the account's files.
        string? destination = DestinationOf(context.Request);
        if (destination is null)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        // The destination is checked before the staging folder, so a malformed header gives 400
        // even for an unknown transfer.
        if (!Directory.Exists(folder))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        string assembled = Path.Combine(folder, AssembledFile);

        await AssembleChunksAsync(folder, assembled, context.RequestAborted);

        await using (FileStream content = File.OpenRead(assembled))
        {
            // Whether the write worked is read back from the response status that this call sets.
            await _files.WriteAsync(context, account, destination, content, content.Length);
        }

        // On failure the staged chunks and assembled file stay, so the MOVE can be sent again
        // without resending chunks.
        if (GatewayTools.IsSuccess(context.Response.StatusCode))
        {
            Abandon(folder);
        }
    }

    // Chunks assemble in index order, not the order they arrived, since the client may send them in
    // parallel.
    private static async Task AssembleChunksAsync(
        string folder, string assembled, CancellationToken cancellationToken)
    {
        var chunks = new List<string>();
        var indexes = new List<long>();

        foreach (string path in Directory.GetFiles(folder))
        {
            string file = Path.GetFileName(path);
            if (ChunkNumberPattern().IsMatch(file))
            {
                chunks.Add(path);
                // Eighteen digits always fit in a long, so this parse never overflows.
                indexes.Add(long.Parse(file, NumberStyles.None, CultureInfo.InvariantCulture));
            }
        }

        string[] ordered = chunks.ToArray();
        // Sorts the paths by their parsed index, so "10" follows "9" rather than "1".
        Array.Sort(indexes.ToArray(), ordered);

        // With no chunks staged, this still produces an empty assembled file.
        await using FileStream output = new(assembled, FileMode.Create, FileAccess.Write);
        foreach (string chunk in ordered)
        {
            await using FileStream input = File.OpenRead(chunk);
            await input.CopyToAsync(output, cancellationToken);
        }
    }

    private static void Abandon(string folder)
    {
        if (Directory.Exists(folder))
        {
            // Recursive, since the folder holds the chunks and possibly the assembled file.
            Directory.Delete(folder, recursive: true);
        }
    }

    private static string? DestinationOf(HttpRequest request)
    {
        string destination = request.Headers[NextcloudProtocol.DestinationHeader].ToString();

        if (!Uri.TryCreate(destination, UriKind.Absolute, out Uri? uri)
            || !uri.AbsolutePath.StartsWith(NextcloudProtocol.FilesPrefix, StringComparison.Ordinal))
        {
            return null;
        }

        return uri.AbsolutePath;
    }

    [GeneratedRegex("^[0-9]{1,18}$")]
    private static partial Regex ChunkNumberPattern();

    private delegate Task UploadStep(
        HttpContext context, GatewayAccount account, UploadAddress address, string folder);
}

// The names a chunked transfer is addressed by: the transfer the parts belong together under, and
// the chunk or assembled file within it.
internal sealed partial record UploadAddress(string Transfer, string? Chunk)
{
    // Transfer names are chosen by the client; this bounds them.
    private const int MaxTransferLength = 128;

    public static UploadAddress? Of(string path)
    {
        // The prefix slice assumes the caller routed only paths under the uploads prefix. For
        // "/remote.php/dav/uploads/alice/t1/3" this gives ["alice", "t1", "3"]; the first segment
        // is the account and is not read here.
        string[] segments = path[NextcloudProtocol.UploadsPrefix.Length..].TrimEnd('/').Split('/');

        // The transfer pattern leaves out dots and slashes, so the name cannot climb out of the
        // workspace.
        if (segments.Length is < 2 or > 3
            || segments[1].Length > MaxTransferLength
            || !TransferPattern().IsMatch(segments[1]))
        {
            return null;
        }

        return segments.Length == 2 ? new UploadAddress(segments[1], null) : new UploadAddress(segments[1], segments[2]);
    }

    [GeneratedRegex("^[A-Za-z0-9_-]+$")]
    private static partial Regex TransferPattern();
}
