/*
 * Opens, decrypts, saves and extracts encrypted drive files, and launches decrypted copies so that
 * edits can be handed back. Most read paths run source through ResolveStreamAsync, which opens the
 * envelope with the recipient key and the authority certificates and checks the attestation
 * status. The resulting stream is then wrapped in an EncryptedFileReader by CreateReaderAsync and
 * copied to a file. When decryption throws EncryptionException or NullReferenceException, the
 * save, extract and temp-file methods fall back to writing the raw bytes instead. DecryptFileAsync
 * stores the opened file's extension in a field that OpenDecryptedFileAsync reads later, so the
 * two must run in that order on the same instance.
 */
using App.Configuration;
using App.Localization2;
using App.Providers;
using Core;
using SELSAVIA.Requestor.Requestor;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using BrireBex.Core.Entity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace App.Drives;

public class DriveFileProcessor : FileManager
{

        private readonly FilePathProvider filePathProvider;
        private readonly ISettingsStore settingsStore;
        private readonly ICryptToolProvider cryptToolProvider;
        private IConnectionStore connectionStore;
        private readonly ILogger<DriveFileProcessor> logger;
        private IMessageBus messageBus;
        private readonly ISessionProvider sessionProvider;
        private readonly IHttpRequestor httpRequestor;
        private readonly IRequestAuthenticator requestAuthenticator;
        private readonly IGroupFilter keyResolver;
        private readonly IUserDataService userDataService;
        private readonly CertificateLocator certificateLocator;
        /// <summary>
        /// Set by DecryptFileAsync and read by OpenDecryptedFileAsync to decide whether to wait for
        /// the launched process.
        /// </summary>
        private string openedExtension;
        /// <summary>
        /// Compared with the extension of an entity name in DecryptFileAsync to strip that outer
        /// suffix before naming the temp file.
        /// </summary>
        private readonly string DotSelsavia = Constants.dotcyd;
        public DriveFileProcessor(ILogger<DriveFileProcessor> logger, FilePathProvider filePathProvider, ICryptToolProvider cryptToolProvider, IConnectionStore connectionStore, IMessageBus messageBus, ISettingsStore settingsStore, ISessionProvider sessionProvider, IHttpRequestor httpRequestor, IRequestAuthenticator requestAuthenticator, IGroupService groupService, CertificateKeyResolver certificateKeyResolver, IUserDataService userDataService, CertificateLocator certificateLocator)
        {
            this.userDataService = userDataService;
            this.certificateLocator = certificateLocator;
            this.logger = logger;
            this.settingsStore = settingsStore;
            this.filePathProvider = filePathProvider;
            this.cryptToolProvider = cryptToolProvider;
            this.connectionStore = connectionStore;
            this.messageBus = messageBus;
            this.sessionProvider = sessionProvider;
            this.httpRequestor = httpRequestor;
            this.requestAuthenticator = requestAuthenticator;
            // The group service and the certificate resolver are combined, in that order, into one
            // resolver that every envelope opening and reader creation below receives.
            keyResolver = new CompositeKeyResolver(new IGroupFilter[] { groupService, certificateKeyResolver });
        }
        /// <summary>
        /// Passes false for reportErrors, so only an Unverified attestation stops the call; Invalid
        /// and Verified results raise no message here.
        /// </summary>
        public async Task<EncryptedFileReader> OpenEncryptedAsync(Stream source)
        {
            Stream stream = await ResolveStreamAsync(source, false);
            return await CreateReaderAsync(stream);
        }
        public EncryptedFileReader OpenEncrypted(Stream source)
        {
            // Builds the reader straight on source, with no envelope opening and no attestation
            // check, unlike OpenEncryptedAsync.
            return new EncryptedFileReader(source, cryptToolProvider.GetRecipient(), sessionProvider.GetSession(), keyResolver);
        }
        public EncryptionStream CreateEncryptedFile(Stream source, RemoteAesEntry[] aesEntries, params PublicKey[] recipientKeys)
        {
            // The header is built from the recipient key pair, the profile certificate (null when
            // there is no profile), no JSON data and the current UTC time.
            EncryptionHeaderFactory header = EncryptionHeaderFactory.Create(KeyPairExtensions.ToRsaKeyPair(cryptToolProvider.GetRecipient()), userDataService.GetProfile()?.Certificat, (JsonObject)null, DateTimeOffset.UtcNow);
            return new EncryptionStream(source, aesEntries, header, default(EncryptionFlags), recipientKeys);
        }
        /// <summary>
        /// Shared second step of every decrypting path; it expects a stream already returned by
        /// ResolveStreamAsync.
        /// </summary>
        private Task<EncryptedFileReader> CreateReaderAsync(Stream source) =>
        RequestHelpers.WrapStreamResult(source, cryptToolProvider.GetRecipient(), sessionProvider, keyResolver);

        private async Task<Stream> ResolveStreamAsync(Stream source, bool reportErrors)
        {
            EncryptionKey key = cryptToolProvider.GetRecipient();
            // Authority certificates are fetched on each call and passed with the key's public
            // half to verify the envelope's attestation.
            X509Certificate2Collection AuthorityCertificates = await RecipientKeyExtensions.GetCertificatesAsync(certificateLocator);

            DecryptionSession decryptionSession = Envelope.EnvelopeOpener.OpenWithKey(source, key, keyResolver, AuthorityCertificates, KeyPairExtensions.ToRsaKeyPair(key)?.Public, DateTimeOffset.UtcNow);

            DecryptionStatus existsTestResultValue = decryptionSession.GetAttestation().GetStatus();

            // An Unverified status throws KeyAccessException after the message is sent, so no
            // stream is returned and callers never read unverified content.
            if (existsTestResultValue == DecryptionStatus.Unverified)
            {
                messageBus.A<LocalizedText>(new LocalizedText(LocalizedStrings.g(), null, StringTable.cG()));

                throw new KeyAccessException(LocalizedStrings.g());
            }

            // Only callers that pass true show a message for Invalid or Verified status; every
            // status other than Unverified still returns the stream.
            if (reportErrors)
            {
                if(( existsTestResultValue == DecryptionStatus.Invalid || existsTestResultValue == DecryptionStatus.Verified))
                {
                    // Invalid gets a fixed text, while Verified gets a formatted text that
                    // includes the common name of the attesting certificate's subject.
                    string result = (existsTestResultValue == DecryptionStatus.Invalid) ? LocalizedStrings.f() : string.Format(LocalizedStrings.G(), Attestation.CertificateChainValidator.GetSubjectCommonName(decryptionSession.GetAttestation().GetCertificate()));
                    messageBus.A<LocalizedText>(new LocalizedText(result, null, StringTable.LM()));

                }
            }
            Stream stream = decryptionSession.GetStream();
            return stream;
        }

        /// <summary>
        /// Copies from the stream's current position to its end, so bytes before that position are
        /// not included.
        /// </summary>
        public static byte[] ReadAllBytes(Stream stream)
        {
            using MemoryStream bytesStream = new MemoryStream();
            stream.CopyTo(bytesStream);
            return bytesStream.ToArray();
        }
        public byte[] EncryptWithKeys(Stream source, PublicKey[] publicKeys)
        {
            return connectionStore.EncryptLegacy(source, publicKeys);
        }
        /// <summary>
        /// The whole source is buffered, passed through Wipe and then Compute on the same bytes,
        /// and the result is parsed as a recipient list whose names are returned.
        /// </summary>
        public IEnumerable<string> ReadRecipientNames(Stream source)
        {
            HeaderCodec HostSignature = cryptToolProvider.GetSymmetricCipher();
            RecipientListReader PublicKeySignator = cryptToolProvider.GetEnvelopeCipher();
            using (MemoryStream sourceStream = new MemoryStream())
            {
                source.CopyTo(sourceStream);
                byte[] bytes = sourceStream.ToArray();
                HostSignature.Wipe(bytes);
                byte[] decryptedfilebytes = HostSignature.Compute(bytes);
                return PublicKeySignator.Open(decryptedfilebytes).GetNames();

            }
        }
        /// <summary>
        /// Writes into the download folder under a name that does not exist yet, decrypting first
        /// unless decrypt is false.
        /// </summary>
        public async Task SaveStreamAsync(Stream source, string fileName, bool decrypt = true)
        {
            int increment = 0;
            string text = Path.Combine(settingsStore.GetDownloadPath(), Path.GetFileName(fileName));
            string name = Path.GetFileNameWithoutExtension(text);
            string extension = Path.GetExtension(text);
            // Adds a counter between the base name and the extension until the path is free; if
            // the plain name and the first numbered name both exist, increment ends at 2.
            while (File.Exists(text))
            {
                increment++;
                text = Path.Combine(settingsStore.GetDownloadPath(), name + StringTable.BB() + increment + StringTable.Bb() + extension);
            }
            Stream content = source;
            Action copyToTarget = () =>
            {
                using (FileStream fileStream = File.Create(text))
                {
                    content.CopyTo(fileStream);
                }
                source.Dispose();
            };
            try
            {
                if (decrypt)
                {
                    content = await ResolveStreamAsync(source, true);
                    using (EncryptedFileReader reader = await CreateReaderAsync(content))
                    {
                        // OpenOrCreate does not truncate, but text was just chosen as a path that
                        // did not exist, so the file starts empty.
                        using (FileStream fileStream = new FileStream(text, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            reader.CopyTo(fileStream);
                        }
                    }
                    source.Dispose();
                }
                else
                {
                    copyToTarget();
                }
            }
            catch (EncryptionException)
            {
                // If ResolveStreamAsync itself threw, content is still source and the raw
                // encrypted bytes are saved; if the reader threw, the resolved stream is copied
                // instead.
                copyToTarget();
            }
            catch (NullReferenceException)
            {
                // Writes the whole buffer of source, which is cast to MemoryStream, regardless of
                // its position.
                File.WriteAllBytes(text, ((MemoryStream)source).ToArray());
            }
        }
        public async Task ExtractStreamAsync(Stream source, string targetPath)
        {
            // Plaintext goes to a sibling temp path first, so targetPath is replaced only after a
            // full copy has succeeded.
            string tempPath = targetPath + StringTable.Lk();
            try
            {
                Stream stream = await ResolveStreamAsync(source, true);
                using (EncryptedFileReader reader = await CreateReaderAsync(stream))
                {
                    using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                    {
                        reader.CopyTo(fileStream);
                    }
                }
                source.Dispose();
                // overwrite: true lets an existing target be replaced in one move.
                File.Move(tempPath, targetPath, overwrite: true);
            }
            catch (EncryptionException)
            {
                TryDeleteFile(tempPath);
                using (FileStream fileStream = File.Create(targetPath))
                {
                    // The fallback rewinds source to offset 0, so this path needs a seekable
                    // stream, and stores the raw bytes at targetPath.
                    source.Seek(0L, SeekOrigin.Begin);
                    source.CopyTo(fileStream);
                }
            }
            catch (NullReferenceException)
            {
                TryDeleteFile(tempPath);
                File.WriteAllBytes(targetPath, ((MemoryStream)source).ToArray());
            }
            catch (Exception)
            {
                // Any other failure removes the partial temp file and rethrows, leaving the
                // existing target untouched.
                TryDeleteFile(tempPath);
                throw;
            }
        }
        /// <summary>
        /// Best-effort cleanup: every exception from checking or deleting is swallowed.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }
        public byte[] ToByteArray(Stream source)
        {
            // A MemoryStream returns its full contents whatever its Position; any other stream is
            // copied only from its current position.
            if (source is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            using MemoryStream memoryStream2 = new MemoryStream();
            source.CopyTo(memoryStream2);
            return memoryStream2.ToArray();
        }
        public void WriteStreamToFile(Stream source, string path)
        {
            File.WriteAllBytes(path, this.ToByteArray(source));
        }
        public void WriteBytesToFile(byte[] source, string path)
        {
            // Creates or truncates the file and closes the handle before WriteAllBytes writes the
            // contents.
            System.IO.File.Create(path).Close();
            File.WriteAllBytes(path, source);
        }
        public byte[] EncryptWithPublicKeys(Stream source, params PublicKey[] publicKeys)
        {
            return connectionStore.Encrypt(source, publicKeys);
        }
        public byte[] DecryptAndGetKeys(Stream source)
        {
            return connectionStore.Decrypt(source, out _);
        }
        /// <summary>
        /// Produces a plaintext copy in the temp folder and returns its path together with the
        /// recipients and envelopes read from the file.
        /// </summary>
        public async Task<DecryptFileInfos> DecryptFileAsync(Stream source, DriveFileEntity driveFileEntity)
        {
            string name = Path.GetFileName(driveFileEntity.Name);
            PublicKey[] publicKeys = null;
            RemoteAesEntry[] aesEntries = null;

            this.openedExtension = Path.GetExtension(driveFileEntity.Name);
            if (!Directory.Exists(filePathProvider.GetTemporaryFolderPath()))
            {
                Directory.CreateDirectory(filePathProvider.GetTemporaryFolderPath());
            }
            // For a name made of "report.docx" followed by that extension, the temp file becomes
            // "report.docx" and openedExtension becomes ".docx".
            if (Path.GetExtension(driveFileEntity.Name) == DotSelsavia)
            {
                name = Path.GetFileNameWithoutExtension(driveFileEntity.Name);
                this.openedExtension = Path.GetExtension(name);
            }
            string tempPath = Path.Combine(filePathProvider.GetTemporaryFolderPath(), name);
            // Any earlier temp copy with the same name is removed so stale content is never
            // reopened.
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
            Stream stream = source;
            try
            {
                // Only names with an accepted extension are decrypted; any other file is copied as
                // is, and publicKeys and aesEntries stay null.
                if (DriveFileExtensions.HasAcceptedExtension(driveFileEntity))
                {
                    stream = await ResolveStreamAsync(source, true);
                    using (EncryptedFileReader strategy = await CreateReaderAsync(stream))
                    {
                        using (FileStream fileStream = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            strategy.CopyTo(fileStream);
                            publicKeys = strategy.Recipients.ToArray();
                            IEnumerable<RemoteAesEntry> retryFetch = strategy.Envelopes;
                            // Envelopes may be null, in which case RemoteAesEntries stays null
                            // rather than becoming an empty array.
                            aesEntries = ((retryFetch != null) ? retryFetch.ToArray() : null);
                        }
                    }
                    source.Dispose();
                }
                else
                {
                    using FileStream fileStream = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.Write);
                    source.CopyTo(fileStream);
                }
            }
            catch (EncryptionException)
            {
                using FileStream fileStream = File.Create(tempPath);
                // The fallback copies whatever stream currently refers to: the original source if
                // resolving failed, or the resolved stream if the reader failed. Keys stay null.
                stream.CopyTo(fileStream);
            }
            catch (NullReferenceException)
            {
                using FileStream fileStream = File.Create(tempPath);
                stream.CopyTo(fileStream);
            }
            return new DecryptFileInfos
            {
                Path = tempPath,
                PublicKeys = publicKeys,
                RemoteAesEntries = aesEntries
            };
        }
        /// <summary>
        /// Returns an empty array when the extension is not accepted or decryption throws
        /// EncryptionException; other exceptions propagate.
        /// </summary>
        public async Task<PublicKey[]> LoadPublicKeysAsync(Stream source, DriveFileEntity driveFileEntity)
        {
            PublicKey[] publicKeys = Array.Empty<PublicKey>();
            if (DriveFileExtensions.HasAcceptedExtension(driveFileEntity))
            {
                try
                {
                    using EncryptedFileReader reader = await OpenEncryptedAsync(source);
                    using var buffer = new MemoryStream();
                    // The whole plaintext is read into a buffer that is then discarded, before
                    // Recipients is read.
                    reader.CopyTo(buffer);
                    publicKeys = reader.Recipients.ToArray();
                }
                catch (EncryptionException ex1)
                {
                    logger.LogDebug(ex1, StringTable.LL());
                }
                finally
                {
                    // source is disposed whether reading succeeds or fails, but only on the
                    // accepted-extension path.
                    source.Dispose();
                }
            }
            return publicKeys;
        }
        public async Task<FileRecipients> LoadRecipientsAsync(Stream source, DriveFileEntity driveFileEntity)
        {
            if (!DriveFileExtensions.HasAcceptedExtension(driveFileEntity))
            {
                return new FileRecipients([], []);
            }
            try
            {
                using EncryptedFileReader decryption = await OpenEncryptedAsync(source);
                PublicKey[] publicKeys = decryption.Recipients.ToArray();
                // Names are the codes of the envelope entries with blank ones dropped; a null
                // Envelopes yields an empty array. source is not disposed here.
                string[] names = decryption.Envelopes
                    ?.Select(entry => entry.GetCode())
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .ToArray() ?? [];
                return new FileRecipients(publicKeys, names);
            }
            catch (EncryptionException)
            {
                return new FileRecipients([], []);
            }
            catch (NullReferenceException)
            {
                return new FileRecipients([], []);
            }
        }
        /// <summary>
        /// Hashes the temp file, opens it with the shell, and hands it to tempFileReleaseHandler
        /// when its content differs after the process exits.
        /// </summary>
        public async Task OpenDecryptedFileAsync(DecryptFileInfos decryptResult, DriveFileEntity driveFileEntity, ITempFileReleaseHandler tempFileReleaseHandler)
        {
            try
            {
                string path = decryptResult.Path;
                PublicKey[] recipients = decryptResult.PublicKeys;
                RemoteAesEntry[] remote = decryptResult.RemoteAesEntries;
                string hash;
                using (FileStream fileStream = File.OpenRead(path))
                {
                    hash = ComputeHash(fileStream);
                }
                Process process = new Process();
                process.StartInfo.FileName = path;
                process.StartInfo.UseShellExecute = true;
                // Runs on the process's Exited event; only a changed hash leads to Update, whose
                // callback deletes the temp file.
                EventHandler exitHandler = delegate
                {
                    try
                    {
                        if (HasFileChanged(path, hash))
                        {
                            tempFileReleaseHandler.Update(path, driveFileEntity, recipients, remote, delegate
                            {
                                File.Delete(path);
                            });
                        }
                    }
                    catch (IOException exception)
                    {
                        // IOException during the comparison, such as the file still being locked,
                        // is logged rather than rethrown from the event handler.
                        logger.LogWarning(exception.ToString());
                    }
                };
                process.EnableRaisingEvents = true;
                process.Exited += exitHandler;
                process.Start();
                // The normalized extension recorded by DecryptFileAsync is compared with a
                // configured value; for any other extension the method awaits process exit.
                if (StringNormalizationExtensions.Normalize(openedExtension) != Locator.Current.GetService<IConfiguration>()[StringTable.Ll()])
                {
                    await process.WaitForExitAsync();
                    HasFileChanged(path, hash);
                }
            }
            catch (System.Exception e)
            {
                // Every failure, including launch errors, is logged at information level and not
                // rethrown.
                logger.LogInformation(e.ToString());
            }
        }
        private bool HasFileChanged(string path, string beforeHash)
        {
            using FileStream fileStream = File.OpenRead(path);
            // Equal hashes mean unchanged; any difference in content counts as a change.
            if (beforeHash == this.ComputeHash(fileStream))
            {
                return false;
            }
            return true;
        }
        private string ComputeHash(Stream file)
        {
            using MD5 md5 = System.Security.Cryptography.MD5.Create();
            // MD5 in Base64 is used only to compare a file before and after editing.
            return System.Convert.ToBase64String(md5.ComputeHash(file));
        }
        [Obsolete("Use DriveFileEntity.IsSelsaviaFile() so the menu and the encrypted icon share the same rule")]
        public bool IsSelsaviaFile(DriveFileEntity device)
        {
            if (device.Extension == null)
            {
                return false;
            }
            // The extension check lowercases first, so its case does not matter; a null extension
            // returns false.
            if (device.Extension.ToLower() != StringTable.ac())
            {
                return false;
            }
            // The lowercased name is split on a separator string, and its last segment must also
            // equal the expected extension.
            string lastPart = device.Name.ToLower().Split(StringTable.Y(), StringSplitOptions.None).Last();
            return lastPart == StringTable.ac();
        }
        /// <summary>
        /// As async void, it cannot be awaited and no exception reaches the caller, so every
        /// failure is handled inside.
        /// </summary>
        public async void OpenFileAsync(string path)
        {
            try
            {
                // Paths that are blank or do not end with the expected extension are ignored
                // silently.
                if (!string.IsNullOrWhiteSpace(path) && path.EndsWith(StringTable.ac()))
                {
                    DriveFileEntity fileEntity = new DriveFileEntity
                    {
                        Name = path,
                    };
                    DecryptFileInfos decryptInfos;
                    using (FileStream source = File.OpenRead(path))
                    {
                        // The source file is closed before the decrypted copy is launched, because
                        // the using block ends before OpenDecryptedFileAsync.
                        decryptInfos = await DecryptFileAsync(source, fileEntity);
                    }
                    // A new DriveFileUpdater built from this processor and the recipient key
                    // receives the file if it changes after editing.
                    await OpenDecryptedFileAsync(decryptInfos, fileEntity, new DriveFileUpdater(this, cryptToolProvider.GetRecipient(), httpRequestor, messageBus, requestAuthenticator));
                }
            }
            catch (InvalidFileException)
            {
                // An invalid file produces a notice that includes the file name only, not the full
                // path.
                messageBus.A<LocalizedNotice>(new LocalizedNotice(LocalizedStrings.bi() + StringTable.gW() + System.IO.Path.GetFileName(path)));
            }
            catch (ConfigurationException)
            {
            }
            catch (System.Exception e)
            {
                logger.LogInformation(e.ToString());
                messageBus.A<LocalizedNotice>(new LocalizedNotice(e.Message + StringTable.gW() + System.IO.Path.GetFileName(path)));
            }

        }
        /// <summary>
        /// Deletes only the files directly inside the temp folder; subfolders are left alone, and
        /// each failed delete is logged without stopping the loop.
        /// </summary>
        public void ClearTempFolder()
        {
            if (Directory.Exists(filePathProvider.GetTemporaryFolderPath()))
            {
                foreach (string path in Directory.GetFiles(filePathProvider.GetTemporaryFolderPath()))
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch (System.Exception ex)
                    {
                        logger.LogError(StringTable.Kj(), ex);
                    }
                }
            }
        }


}
