namespace Attestation;

using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Crypto;
using bc;

/// <summary>
/// Extension methods for packing/unpacking data in a ZIP archive through ZipArchive
/// </summary>
public static class ZipArchiveExtensions
{
    /// <summary>
    /// Adds a sequence of byte arrays to a ZIP archive, following standardized naming.
    /// </summary>
    /// <param name="archive">The ZIP archive to be modified.</param>
    /// <param name="baseName">The base name for each file in the archive.</param>
    /// <param name="dataSequence">
    /// The sequence of byte arrays to be added to the archive.
    /// </param>
    public static void AddNumberedEntries(this ZipArchive archive, string baseName, System.Collections.Generic.IEnumerable<byte[]> dataSequence)
        => AddEntries(archive, BuildNumberedEntries(baseName, dataSequence));

    /// <summary>
    /// Names entries baseName1, baseName2, and so on, numbered from 1 in sequence order. For
    /// example, "t" with three parts gives t1, t2, t3.
    /// </summary>
    public static List<System.Collections.Generic.KeyValuePair<string, byte[]>> BuildNumberedEntries(string baseName, System.Collections.Generic.IEnumerable<byte[]> dataSequence)
    {
        var entries = new List<System.Collections.Generic.KeyValuePair<string, byte[]>>();

        int i = 1;
        foreach (var part in dataSequence)
        {
            entries.Add(new(baseName + i.ToString(), part));
            i++;
        }

        return entries;
    }

    /// <summary>
    /// Writes each pair as its own archive entry, in the order given; a duplicate key creates a
    /// second entry with the same name.
    /// </summary>
    public static void AddEntries(this ZipArchive archive, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, byte[]>> entries)
    {
        foreach (var entry in entries)
        {
            var archiveEntry = archive.CreateEntry(entry.Key);

            using var fileStream = new MemoryStream(entry.Value);

            // Each entry stream is disposed per iteration, before the next CreateEntry, because an
            // Update-mode archive allows only one open entry stream at a time.
            using var entryStream = archiveEntry.Open();
            fileStream.CopyTo(entryStream);
        }
    }

    /// <summary>
    /// Writes the timestamp and key entries to the archive
    /// </summary>
    /// <param name="archive">The ZIP archive</param>
    /// <param name="timestamps">Sequence of timestamp entries.</param>
    /// <param name="keyEntries">Key entries to write into the archive.</param>
    public static void AddPayloadEntries(this ZipArchive archive, System.Collections.Generic.IEnumerable<byte[]> timestamps, KeyEntry[] keyEntries)
        => AddEntries(archive, BuildPayloadEntries(timestamps, keyEntries));

    /// <summary>
    /// A null or empty timestamp sequence, or null or empty key entries, adds no entries of that
    /// kind.
    /// </summary>
    public static List<System.Collections.Generic.KeyValuePair<string, byte[]>> BuildPayloadEntries(System.Collections.Generic.IEnumerable<byte[]> timestamps, KeyEntry[] keyEntries)
    {
        var entries = new List<System.Collections.Generic.KeyValuePair<string, byte[]>>();

        // Any() and BuildNumberedEntries each enumerate timestamps, so a sequence that can be
        // enumerated only once would lose its items here.
        if (timestamps != null && timestamps.Any())
            entries.AddRange(BuildNumberedEntries(Messages.T(), timestamps));

        if (keyEntries != null && keyEntries.Any())
            entries.AddRange(BuildNumberedEntries(Messages.t(), keyEntries.Select(s => Encoding.ASCII.GetBytes(s.GetKey()))));

        // The UTF-8 entries are written only if some key entry has a value. Once written, there is
        // one entry per key entry, with Messages.bC() standing in for a null value, so numbering
        // stays aligned with the ASCII entries.
        if (keyEntries != null && keyEntries.Any(s => s.GetValue() != null))
            entries.AddRange(BuildNumberedEntries(Messages.U(), keyEntries.Select(s => Encoding.UTF8.GetBytes(s.GetValue() ?? Messages.bC()))));

        return entries;
    }

    /// <summary>
    /// Builds numbered UTF-8 entries from the certificate entries
    /// </summary>
    /// <param name="certificates">The certificate entries</param>
    public static List<System.Collections.Generic.KeyValuePair<string, byte[]>> BuildUtf8Entries(System.Collections.Generic.IEnumerable<CertificateEntry> certificates)
    {
        // One UTF-8 entry per certificate, numbered in enumeration order under Messages.u().
        var rPubkeys = new List<byte[]>();
        foreach (var pub in certificates)
            rPubkeys.Add(System.Text.Encoding.UTF8.GetBytes(pub.Format()));

        return BuildNumberedEntries(Messages.u(), rPubkeys);
    }

    /// <summary>
    /// Extracts multiple byte arrays from a ZIP archive.
    /// </summary>
    /// <param name="archive">The ZIP archive to be processed.</param>
    /// <param name="baseName">The base name format for each file in the archive.</param>
    /// <returns>
    /// A collection of byte arrays, each representing an extracted file in the archive.
    /// </returns>
    public static System.Collections.Generic.IEnumerable<byte[]> ReadNumberedEntries(this ZipArchive archive, string baseName)
    {
        // Reads baseName1, baseName2, and so on, stopping at the first missing number, so a gap
        // hides every later entry.
        var byteArrays = new List<byte[]>();
        // The loop bound is the archive's total entry count, which also includes entries of other
        // kinds and the payload.
        for (int i = 1; i <= archive.Entries.Count; i++)
        {
            var entry = archive.GetEntry(baseName + i.ToString());
            if (entry is null)
                break;
            var stream = entry.Open();

            var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);

            byteArrays.Add(memoryStream.ToArray());
        }

        return byteArrays;
    }
}
