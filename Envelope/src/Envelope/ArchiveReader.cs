using System;
using System.Collections.Generic;
using System.IO;
using Crypto;
using Attestation;
using LanroRen.Core;
using SharpCompress.Readers;

namespace Envelope;

/// <summary>
/// Holds the key entries read ahead of the content entry and the content key taken from the entry
/// whose name equals bc.Messages.S().
/// </summary>
public sealed class ArchiveReader : IDisposable
{
    private readonly List<KeyValuePair<string, byte[]>> _entries;
    private readonly byte[] _contentDecryptionKey;
    private Crypto.Attestation result;
    private byte[] signedData = null;

    private ArchiveReader(List<KeyValuePair<string, byte[]>> entries,
               byte[] ptk,
               byte[] signedData,
               Crypto.Attestation result)
    {
        _entries = entries;
        _contentDecryptionKey = ptk;
        this.signedData = signedData;
        this.result = result;
    }

    public Crypto.Attestation GetResult() => result;

    /// <summary>
    /// Reads the archive's key entries from the stream and unwraps the content key.
    /// </summary>
    /// <param name="inputstream"></param>
    /// <returns></returns>
    /// <exception cref="DecryptionException">No content key could be unwrapped.</exception>
    public static ArchiveReader Create(
        Stream inputstream,
        KeyConfiguration log,
        AttestationOptions opt = null)
    {
        List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        byte[] ptk = null;

        bool isOptOnly = true;

        SharpCompress.Readers.ReaderOptions readerOptions = new SharpCompress.Readers.ReaderOptions()
        {
            LeaveStreamOpen = true
        };
        using (
            IReader reader =
                ReaderFactory.OpenReader(
                    new HeaderPrefixStream(inputstream),
                    readerOptions)
        )
        {
            // Entries are read in archive order, and reading stops at the first entry FormatRegistry
            // recognises as content, so only entries stored before it are collected.
            while (reader.MoveToNextEntry())
            {
                if (FormatRegistry.FindFormatByName(reader.Entry.Key) != null)
                {
                    break;
                }

                string fullName = reader.Entry.Key;
                
                // An entry with the content-key name is captured as ptk and not added to the entry
                // list; entries with unrecognised names are skipped.
                bool isCdk = fullName == bc.Messages.S();
                if (!isCdk
                    && !EntryFilter.IsRecognizedEntry(fullName))
                { continue; }

                // Stays true only while no content-key entry has been seen before the current
                // recognised entry; if one is seen before a later entry, the result becomes Invalid.
                isOptOnly &= ptk == null;
                MemoryStream ms = new MemoryStream();
                reader.WriteEntryTo(ms);

                if (isCdk)
                {
                    ptk = ms.ToArray();
                    continue;
                }

                entries.Add(new KeyValuePair<string, byte[]>(fullName, ms.ToArray()));
            }
        }

        // Throws when none of the collected wrapped keys can be unwrapped with the configured
        // keys, so a created reader always has a non-null unwrapped key.
        byte[]? signedData = EntryFilter.DeriveWrappedKey(entries, log, opt);
        if (signedData == null)
        {
            throw new DecryptionException(bc.Messages.s());
        }

        Crypto.Attestation result = isOptOnly
            ? Crypto.Attestation.Parse(ptk, entries, signedData)
            : Crypto.Attestation.InvalidToken;

        // The arguments are positional: the unwrapped key goes into the content-key field and ptk
        // into signedData.
        return new ArchiveReader(
            entries,
            signedData,
            ptk,
            result);
    }

    internal byte[] Decrypt(CertificateBundle bv)
    {
        return Crypto.Attestation.SerializeSigned(this._entries, this.GetContentKey(), bv);
    }

    private byte[] GetContentKey()
    {
        return this._contentDecryptionKey;
    }

    internal SecretSource ToSecretSource()
    {
        return new ArchiveSnapshot(_entries, this.GetContentKey(), signedData);
    }
    #region IDisposable impl
    /// <summary>
    /// Zeroes the array in place, so every holder of the same reference also sees zeros after
    /// disposal.
    /// </summary>
    public void Dispose()
    {
        // Zero the unwrapped content key before the decryptor (and any
        // long-lived reference to it) is collected.
        System.Security.Cryptography.CryptographicOperations.ZeroMemory(this.GetContentKey());
    }
    #endregion
}
