/*
 * Decrypts an archive as a read-only, forward-only stream, and does no parsing until the first
 * Read or the first call to GetCertificates or GetKeyEntries. At that point GetContentStream walks
 * the entries under a lock and sorts those before the first content entry by name prefix into
 * wrapped key blobs, certificate entries, and name and value lists for key entries. It then
 * unwraps the content key from them through HybridKeyWrapper and opens the matching format's
 * decrypt stream, which later reads go straight to. The constructors only choose which key
 * configuration, recipient provider and options the unwrap step receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Crypto;
using Attestation;
using LanroRen.Core;
using SharpCompress.Readers;

namespace Envelope;

public class DecryptingStream : LoggingStream, IKeyStream
{
    private KeyConfiguration _log;
    private Stream _csStream;
    private Stream _fileStream;
    private byte[] _ptk;
    private IReader _reader;
    private KeyProvider _rcptLog;
    private AttestationOptions? opt;
    private List<string>? _publicKeys;
    private IEnumerable<byte[]> dsArrayBytes;
    private IEnumerable<CertificateEntry>? attestations;
    private IEnumerable<KeyEntry> symmetricKeysSaltAndIv;

    /// <summary>
    /// Unlike GetCertificates and GetKeyEntries, this does not open the archive, so it returns null
    /// until the content has been opened.
    /// </summary>
    public IEnumerable<byte[]> GetPrivateKeyBlobs() => dsArrayBytes;

    public IEnumerable<byte[]> Blocks => GetPrivateKeyBlobs();

    public IEnumerable<KeyEntry> Recipients => GetKeyEntries();

    public IEnumerable<CertificateEntry> Envelopes => GetCertificates();

    private void SetPrivateKeyBlobs(IEnumerable<byte[]> value) => dsArrayBytes = value;

    /// <summary>
    /// The certificate entries stored in the archive, in the order stored.
    /// Reading this opens the archive's content if it has not been opened yet.
    /// </summary>
    public IEnumerable<CertificateEntry> GetCertificates()
    {
        // A null field means the archive has not been parsed yet; GetContentStream fills it before
        // opening the content, and throws if the archive holds no content entry.
        if (attestations == null)
            GetContentStream();
        return attestations!;
    }

    private void SetCertificates(IEnumerable<CertificateEntry> value) => attestations = value;

    /// <summary>
    /// Gets the key entries stored in the archive. Reading it opens the
    /// archive's content if it has not been opened yet.
    /// </summary>
    /// <returns>The stored key entries.</returns>
    public IEnumerable<KeyEntry> GetKeyEntries()
    {
        if (symmetricKeysSaltAndIv == null)
            GetContentStream();
        return symmetricKeysSaltAndIv!;
    }

    private void SetKeyEntries(IEnumerable<KeyEntry> value) => symmetricKeysSaltAndIv = value;

    public DecryptingStream(
        Stream input,
        string publicKey,
        string universalPublicKey)
        : base(new HeaderPrefixStream(input))
    {
        // The two key strings are imported into a new PrivateKeyHolder as a Standard pair, which
        // then serves as the key configuration for unwrapping.
        PrivateKeyHolder bm = new PrivateKeyHolder();
        bm.ImportKeyPair(
            publicKey,
            universalPublicKey,
            RsaKeyType.Standard);
        _log = bm;
    }

    public DecryptingStream(
        Stream input,
        string publicKey,
        string universalPublicKey,
        KeyProvider rcptLog)
        : base(new HeaderPrefixStream(input))
    {
        PrivateKeyHolder bm = new();
        bm.ImportKeyPair(
            publicKey,
            universalPublicKey,
            RsaKeyType.Standard);
        _log = bm;
        this._rcptLog = rcptLog;
    }

    public DecryptingStream(
        System.IO.Stream input,
        KeyConfiguration log)
        : base(new HeaderPrefixStream(input))
    {
        this._log = log;
    }

    public DecryptingStream(
        System.IO.Stream input,
        KeyConfiguration log,
        KeyProvider rcptLog)
        : base(new HeaderPrefixStream(input))
    {
        this._log = log;
        this._rcptLog = rcptLog;
    }

    public DecryptingStream(
        System.IO.Stream input,
        KeyConfiguration log,
        KeyProvider rcptLog,
        AttestationOptions opt) : base(new
            HeaderPrefixStream(input))
    {
        this._log = log;
        this._rcptLog = rcptLog;
        this.opt = opt;
    }

    /// <summary>
    /// With only a recipient provider, _log stays null and is passed as null to the unwrap step.
    /// </summary>
    public DecryptingStream(
        Stream input,
        KeyProvider rcptLog
        ) : base(new
            HeaderPrefixStream(input))
    {
        this._rcptLog = rcptLog;
    }

    public override bool CanWrite => false;

    public override bool CanSeek => false;

    /// <summary>
    /// Every read passes through GetContentStream and its lock; only the first call parses the
    /// archive.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        return GetContentStream().Read(buffer, offset, count);
    }

    private object _lock = new object();

    /// <summary>
    /// The decrypt stream is disposed before the entry stream it reads from, then the reader, and
    /// the base stream last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_fileStream != null)
        {
            _fileStream.Dispose();
        }
        if (_csStream != null)
        {
            _csStream.Dispose();
        }
        if (_reader != null)
        {
            _reader.Dispose();
        }
        base.Dispose(disposing);
    }

    private Stream GetContentStream()
    {
        lock (_lock)
        {
            if (_fileStream == null)
            {
                // Open the archive and collect the key entries stored ahead
                // of the content entry, then open the decrypted content stream.
                _reader = ReaderFactory.OpenReader(
                    innerStream,
                    new ReaderOptions() { LeaveStreamOpen = false }
                );
                List<byte[]> ptks = new List<byte[]>();
                List<string> publicKeys = new List<string>();
                List<string> privateKeys = new List<string>();
                List<CertificateEntry> attestations = new List<CertificateEntry>();
                // The prefix checks come before the format lookup, so an entry with one of the
                // four prefixes is never treated as content, and an entry matching nothing is
                // skipped by the continue below.
                while (_reader.MoveToNextEntry())
                {
                    if (_reader.Entry.Key.StartsWith(bc.Messages.T()))
                    {
                        MemoryStream dskey = new MemoryStream();
                        _reader.WriteEntryTo(dskey);
                        ptks.Add(dskey.ToArray());
                    }
                    else if (_reader.Entry.Key.StartsWith(bc.Messages.u()))
                    {
                        MemoryStream attestation = new MemoryStream();
                        _reader.WriteEntryTo(attestation);
                        // Certificate entries are decoded from UTF-8 and parsed as they are read,
                        // in archive order, while the other key entries are kept as raw bytes or
                        // text.
                        attestations.Add(CertificateEntry.Parse(System.Text.Encoding.UTF8.GetString(attestation.ToArray())));
                    }
                    else if (_reader.Entry.Key.StartsWith(bc.Messages.t()))
                    {
                        MemoryStream publicKey = new MemoryStream();
                        _reader.WriteEntryTo(publicKey);
                        publicKeys.Add(System.Text.Encoding.UTF8.GetString(publicKey.ToArray()
                            ));
                    }
                    else if (_reader.Entry.Key.StartsWith(bc.Messages.U()))
                    {
                        MemoryStream privateKey = new MemoryStream();
                        _reader.WriteEntryTo(privateKey);
                        privateKeys.Add(System.Text.Encoding.UTF8.GetString(privateKey.ToArray()
                            ));
                    }
                    else
                    {
                        // The first entry FormatRegistry recognises ends the scan, and everything
                        // after it is left unread.
                        EncryptionFormat? bb = FormatRegistry.FindFormatByName(_reader.Entry.Key);
                        if (bb != null)
                        {
                            this.SetPrivateKeyBlobs(ptks);

                            // An empty value list is turned into null, not an empty list, before
                            // it goes to EntryCollection.SetValues.
                            this._publicKeys = privateKeys.Count > 0
                                ? privateKeys
                                : null;
                            EntryCollection contents = new();
                            contents.SetNames(publicKeys);
                            contents.SetValues(this._publicKeys);
                            this.SetKeyEntries((IEnumerable<KeyEntry>)contents.BuildEntries());
                            this.SetCertificates(attestations);
                            this._csStream = _reader.OpenEntryStream();
                            // The blobs and certificates are stored above before this call because
                            // DeriveContentKey reads them back through GetPrivateKeyBlobs and
                            // GetCertificates. If the certificate field were still null,
                            // GetCertificates would re-enter GetContentStream while _fileStream is
                            // null, since the lock is reentrant on the same thread.
                            if (_ptk == null)
                            {
                                this._ptk = DeriveContentKey();
                            }
                            _fileStream = bb.CreateDecryptStream(
                                _csStream, _ptk);
                            break;
                        }
                        continue;
                    }
                }
            }
            if (_fileStream != null)
            {
                return _fileStream;
            }
            // Reached when the archive ends without any entry FormatRegistry recognises as content.
            throw new Exception(bc.Messages.Z());
        }
    }

    /// <summary>
    /// Passes every collected input to TryUnwrapAny, with the final flag true only when no
    /// AttestationOptions were given. A null result becomes a DecryptionException, so no decrypt
    /// stream is built without a key.
    /// </summary>
    private byte[] DeriveContentKey()
    {
        byte[] key = HybridKeyWrapper.TryUnwrapAny(_log, GetPrivateKeyBlobs(), symmetricKeysSaltAndIv, opt, _rcptLog, GetCertificates(),
            opt is null);
        if (key == null)
        {
            throw new DecryptionException(bc.Messages.s());
        }
        return key;
    }
}
