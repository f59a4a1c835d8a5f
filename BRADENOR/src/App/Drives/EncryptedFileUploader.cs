using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using Core;
using BRADENOR.Models;
using SELSAVIA.Requestor.Requestor;

namespace App.Drives;

public class EncryptedFileUploader : IMessageSender
{
  private EncryptionKey encryptionKey;
  private CertificateLocator certificateLocator;
  private readonly IRequestAuthenticator authenticator;
  private readonly IHttpRequestor requestor;
  private readonly IMessageBus messageBus;
  private readonly FileManager fileManager;

  public EncryptedFileUploader(
    FileManager fileManager,
    EncryptionKey encryptionKey,
    CertificateLocator certificateLocator,
    IRequestAuthenticator authenticator,
    IHttpRequestor requestor,
    IMessageBus messageBus)
  {
    this.fileManager = fileManager;
    this.encryptionKey = encryptionKey;
    this.certificateLocator = certificateLocator;
    this.authenticator = authenticator;
    this.requestor = requestor;
    this.messageBus = messageBus;
  }

  public async Task SendNotice(string filePath)
  {
  }

  /// <summary>
  /// Writes filePath plus the .selsavia suffix, then deletes the plain file; returns false only
  /// when key ids need an account that cannot authenticate.
  /// </summary>
  public async Task<bool> SendBatch(string filePath, List<PublicKey> recipients, string[] keyIds = null)
  {
    bool hasKeyIds = keyIds != null && keyIds.Length != 0;
    // Registering file keys remotely needs an authenticated account, so this check runs before any
    // file is touched.
    if (hasKeyIds && (this.authenticator == null || !this.authenticator.CanAuthenticate()))
    {
      this.messageBus.A<AccountCertificationRequiredEvent>(new AccountCertificationRequiredEvent(LocalizedStrings.H()));
      return false;
    }
    // The uploader's own key is merged with the recipients, duplicates dropped, so the sender can
    // still decrypt the output.
    PublicKey[] apiRoles = await RecipientKeyExtensions.GetPublicKeysAsync(this.certificateLocator, RequestHelpers.MergeUniqueEntries((IEnumerable<PublicKey>) recipients, this.encryptionKey.GetPublicKey()));
    string ciphertext = RequestHelpers.CreateOptionalId(hasKeyIds);
    RemoteAesEntry[] tags = RequestHelpers.BuildEntries(keyIds, ciphertext);
    byte[] key = (byte[]) null;
    using (Stream encryptingStream = File.OpenRead(filePath))
    {
      using (FileStream output = new FileStream(filePath + Constants.dotcyd, FileMode.Create, FileAccess.Write))
      {
        using (EncryptionStream encryptionStream = this.fileManager.A((Stream) output, tags, apiRoles))
        {
          encryptingStream.CopyTo((Stream) encryptionStream);
          // The file key is read only while the encryption stream is open and only when it will be
          // registered.
          if (hasKeyIds)
            key = encryptionStream.SessionKey;
        }
      }
    }
    // The source is deleted before the key upload, so a failed upload leaves only the encrypted
    // copy.
    File.Delete(filePath);
    if (!hasKeyIds)
      return true;
    await RequestHelpers.SaveFileKeysAsync(this.requestor, this.messageBus, this.authenticator, tags, key, Path.GetFileName(filePath), true);
    // The raw file key is wiped once saved; an exception from the save skips this.
    if (key != null)
      Array.Clear((Array) key, 0, key.Length);
    return true;
  }
}
