using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

using Crypto;
using Attestation;
using bc;

namespace Envelope
{
    /// <summary>
    /// Writes produced content as the encrypted entry of a zip archive,
    /// preceded by the header entries that carry the wrapped content key.
    /// </summary>
    public class EncryptedZipStream : LoggingStream
    {
        private readonly SecretSource encoder;
        private readonly CertificateEntry[] remoteEntries;
        private readonly EncryptionFormat encryptor;
        private ZipArchive archive;
        private byte[] encryptionKey;

        private Stream zipEntryStream;
        private Stream working;


        [Obsolete("Use LSEncryptOutputStream(Stream, SelsaviaContentFormat, params UserPubKeys[]); SelsaviaContentFormat.Gcm keeps the historical format.")]
        public EncryptedZipStream(Stream s, params KeyEntry[] publicKeyList)
            : this(s, null, FormatKind.Cbc, publicKeyList)
        {
        }

        [Obsolete("Use LSEncryptOutputStream(Stream, RemoteAesEntry[], SelsaviaContentFormat, params UserPubKeys[]); SelsaviaContentFormat.Gcm keeps the historical format.")]
        public EncryptedZipStream(Stream s, CertificateEntry[] remotes, params KeyEntry[] publicKeyList)
            : this(s, remotes, FormatKind.Cbc, publicKeyList)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedZipStream"/> class.
        /// </summary>
        /// <param name="s">The value for s.</param>
        /// <param name="contentFormat">The content-entry format written to the archive.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public EncryptedZipStream(Stream s, FormatKind contentFormat, params KeyEntry[] publicKeyList)
            : this(s, null, contentFormat, publicKeyList)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedZipStream"/> class.
        /// </summary>
        /// <param name="s">The value for s.</param>
        /// <param name="remotes">The value for remotes.</param>
        /// <param name="contentFormat">The content-entry format written to the archive.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public EncryptedZipStream(Stream s, CertificateEntry[] remotes, FormatKind contentFormat, params KeyEntry[] publicKeyList)
            : this(s, remotes, null, contentFormat, publicKeyList)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedZipStream"/> class.
        /// </summary>
        /// <param name="s">The value for s.</param>
        /// <param name="remotes">The value for remotes.</param>
        /// <param name="keyUnwrapper">The key unwrapper handed to the key store.</param>
        /// <param name="contentFormat">The content-entry format written to the archive.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public EncryptedZipStream(Stream s, CertificateEntry[] remotes, CertificateBundle keyUnwrapper, FormatKind contentFormat, params KeyEntry[] publicKeyList)
            : base(new HeaderPrefixStream(s))
        {
            // Recipients are deduplicated before the key store sees them, so a public key listed
            // twice is wrapped only once.
            this.encoder = new ProtectedKeyStore(this.DeduplicateKeys(publicKeyList), keyUnwrapper);
            this.remoteEntries = remotes;
            this.encryptor = FormatRegistry.GetFormat(contentFormat);
        }

        /// <summary>
        /// Initializes a new instance that takes its key material from an archive reader.
        /// </summary>
        /// <param name="s">The value for s.</param>
        /// <param name="reader">The archive reader that supplies the key material.</param>
        /// <param name="contentFormat">The content-entry format written to the archive.</param>
        public EncryptedZipStream(Stream s, ArchiveReader reader, FormatKind contentFormat)
            : base(new HeaderPrefixStream(s))
        {
            // This form takes its key material from the reader and never sets remoteEntries, so no
            // remote entries are added to the header.
            this.encoder = reader.ToSecretSource();
            this.encryptor = FormatRegistry.GetFormat(contentFormat);
        }

        /// <summary>
        /// Gets a value indicating whether the value can read.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value can seek.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the session key.
        /// </summary>
        public byte[] SessionKey
        {
            get
            {
                return encryptionKey;
            }
        }

        /// <summary>
        /// Releases resources held by this instance.
        /// </summary>
        /// <param name="disposing">The value for disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing before any write still runs the first-write setup, so even an empty
            // payload produces an archive with header entries and an empty encrypted entry.
            if (encryptionKey == null)
            {
                Write(new byte[] { }, 0, 0); //this will trigger the flushing of the encryption key
            }
            if (working != null)
            {
                // The encrypting stream is flushed and disposed before the zip entry and archive,
                // so its final bytes land in the entry before the archive writes its directory.
                working.Flush();
                working.Dispose();
            }
            if (zipEntryStream != null)
            {
                zipEntryStream.Dispose();
            }
            if (archive != null)
            {
                archive.Dispose();
            }
            // The key source is disposed last, after every stream that may still need the key.
            encoder.Dispose();
            // The base stream was left open for the archive; it is closed here, after the archive.
            innerStream.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Performs the close operation.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Writes a sequence of bytes to a sequential output target.
        /// </summary>
        /// <param name="buffer">The value for buffer.</param>
        /// <param name="offset">The value for offset.</param>
        /// <param name="count">The number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (encryptionKey == null)
            {
                // Key creation and all header entries happen once, on the first write, so the
                // archive layout is fixed before any content bytes reach the entry.
                encryptionKey = encoder.CreateKey();
                encoder.SetKey(encryptionKey);

                // The archive leaves the base stream open, which lets Dispose close it
                // afterwards.
                archive = new ZipArchive(innerStream, ZipArchiveMode.Create, true);
                var headerEntries = new List<KeyValuePair<string, byte[]>>(encoder.GetHeaderEntries());
                if (remoteEntries != null && remoteEntries.Length > 0)
                {
                    headerEntries.AddRange(ZipArchiveExtensions.BuildUtf8Entries(remoteEntries));
                }
                ZipArchiveExtensions.AddEntries(archive, headerEntries);
                // The payload key wrap is computed over the header entries already written, so any
                // header entry added later would not be covered by it.
                byte[] payloadKeyHeader = encoder.WrapPayloadKey(headerEntries);
                if (payloadKeyHeader != null)
                {
                    ZipArchiveExtensions.AddEntries(archive, new[] { new KeyValuePair<string, byte[]>(Messages.PayloadKeyWrapEntry(), payloadKeyHeader) });
                }

                // The encrypted content entry comes after all header entries in the archive.
                zipEntryStream = archive.CreateEntry(encryptor.GetName()).Open();
                working = encryptor.CreateEncryptStream(zipEntryStream, encryptionKey);
            }
            working.Write(buffer, offset, count);
        }

        private KeyEntry[] DeduplicateKeys(IEnumerable<KeyEntry> publicKeyList)
        {
            // Null keys are dropped and keys are grouped by RSA public key text; within a group an
            // entry carrying a KEM public key is preferred, otherwise the first one is kept.
            return (publicKeyList ?? Enumerable.Empty<KeyEntry>())
                .Where(key => key != null)
                .GroupBy(key => key.GetKey())
                .Select(group => group.FirstOrDefault(key => !string.IsNullOrEmpty(key.GetValue())) ?? group.First())
                .ToArray();
        }
    }
}
