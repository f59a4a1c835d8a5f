/*
 * Sorts archive entries by name prefix for key unwrapping. IsRecognizedEntry accepts the four
 * prefixes DecryptingStream also checks, the two Collect methods pick out wrapped key blobs and
 * key entries, and DeriveWrappedKey passes both to TryUnwrapAny.
 */
using System;
using System.Collections.Generic;
using Crypto;
using Attestation;
using LanroRen.Core;

namespace Envelope;

internal static class EntryFilter
{
    public static bool IsRecognizedEntry(string name)
    {
        return name.StartsWith(bc.Messages.T(), StringComparison.Ordinal) ||
               name.StartsWith(bc.Messages.t(), StringComparison.Ordinal) ||
               name.StartsWith(bc.Messages.U(), StringComparison.Ordinal) ||
               name.StartsWith(bc.Messages.u(), StringComparison.Ordinal);
    }

    public static List<byte[]> CollectKeyBlobs(
        IEnumerable<KeyValuePair<string, byte[]>> entries)
    {
        List<byte[]> encryptedSymmetricKeys = new List<byte[]>();
        foreach ( KeyValuePair<string, byte[]> entry in entries )
        {
            // The comparisons are ordinal, so matching does not depend on the current culture.
            if (!entry.Key.StartsWith(bc.Messages.T(), StringComparison.Ordinal))
            {
                continue;
            }

            encryptedSymmetricKeys.Add(entry.Value);
        }
        return encryptedSymmetricKeys;
    }

    public static List<KeyEntry> CollectKeyEntries(
        IEnumerable<KeyValuePair<string, byte[]>> entries)
    {
        List<KeyEntry> symmetricKeysSaltAndIv = new List<KeyEntry>();
        foreach (KeyValuePair<string, byte[]> entry in entries)
        {
            if (!entry.Key.StartsWith(bc.Messages.t(), StringComparison.Ordinal))
            {
                continue;
            }
            KeyEntry keyEntry = new KeyEntry();
            // Each matching entry's bytes are decoded as UTF-8 and become the key text of a new
            // KeyEntry, in entry order.
            keyEntry.SetKey(System.Text.Encoding.UTF8.GetString(entry.Value));
            symmetricKeysSaltAndIv.Add(keyEntry);
        }

        return symmetricKeysSaltAndIv;
    }

    public static byte[] DeriveWrappedKey(
        IEnumerable<KeyValuePair<string, byte[]>> entries,
        KeyConfiguration log,
        AttestationOptions? opt)
    {
        // The entries are enumerated once by each Collect method, and null is passed for the
        // recipient provider and certificates.
        return HybridKeyWrapper.TryUnwrapAny(log,
            CollectKeyBlobs(entries),
            CollectKeyEntries(entries),
            opt,
            null,
            null,
            false);
    }
}
