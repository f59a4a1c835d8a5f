using App.Providers;
using Microsoft.Extensions.Logging;
using SELSAVIA.NextcloudGateway;

namespace BRADENOR.Services.Nuage;

/// <summary>
/// The gateway's protected spaces: an upload is encrypted into the program's container for the
/// account's own key, and a download is opened with that key (DriveFileProcessor over Envelope's
/// container). The file manager is taken when first used, as it needs the unlocked account.
/// </summary>
public sealed class ProtectedContent(Func<FileManager> fileManager, Func<ICryptToolProvider> keys, ILogger<ProtectedContent> logger) : IProtectedContent
{
    public async Task<Stream> DecryptAsync(Stream protectedContent, CancellationToken cancellationToken)
    {
        return await fileManager().OpenEncryptedAsync(protectedContent);
    }

    public async Task<bool> EncryptAsync(string accountId, string spaceId, string provider, Stream content, Stream output,
        CancellationToken cancellationToken)
    {
        using (EncryptionStream encrypted = fileManager().CreateEncryptedFile(output, Array.Empty<RemoteAesEntry>(), keys().GetRecipient().GetPublicKey()))
            await content.CopyToAsync(encrypted, cancellationToken);
        return true;
    }

    public Task RefusedAsync(string accountId, string spaceId)
    {
        logger.LogWarning("The storage refused a protected deposit of {AccountId} in space {SpaceId}", accountId, spaceId);
        return Task.CompletedTask;
    }
}
