/*
 * Plays back a fixed set of header entries, a content key and a signed blob through the
 * SecretSource members instead of producing any of them. CreateKey returns the stored key,
 * GetHeaderEntries returns the stored entries, and WrapPayloadKey returns the stored blob whatever
 * entries it is given.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Envelope;
using Attestation;

namespace Attestation
{
    internal sealed class ArchiveSnapshot : SecretSource, IDisposable
    {
        private readonly List<KeyValuePair<string, byte[]>> _entries;
        private readonly byte[] _contentDecryptionKey;
        private readonly byte[] signedData;

        public ArchiveSnapshot(
            IEnumerable<KeyValuePair<string, byte[]>> archiveEntries,
            byte[] ptk,
            byte[] signedData)
        {
            _entries = new();
            _entries.AddRange(archiveEntries);
            // The key is cloned, and CreateKey hands out that same clone, so any caller holding it
            // sees it zeroed after Dispose.
            _contentDecryptionKey = (byte[])ptk.Clone();
            this.signedData = signedData;
        }

        public byte[] CreateKey()
        {
            return _contentDecryptionKey;
        }

        public void Dispose()
        {
            CryptographicOperations.ZeroMemory(_contentDecryptionKey);
        }

        public void SetKey(byte[] wk)
        {
        }

        public IReadOnlyList<KeyValuePair<string, byte[]>> GetHeaderEntries()
        {
            return _entries;
        }

        public byte[] WrapPayloadKey(IReadOnlyList<KeyValuePair<string, byte[]>> entries)
        {
            return signedData;
        }
    }
}
