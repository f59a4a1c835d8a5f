/*
 * Packs a payload with numbered timestamp and key entries into an in-memory ZIP, and unpacks such
 * an archive into an EntryCollection, serving as an IEnvelopeCipher. When writing, the payload
 * entry name comes from FormatRegistry; when reading, that entry is searched for in the archive.
 * Both sides use the same numbered base names through ZipArchiveExtensions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Crypto;
using bc;
using Envelope;

namespace Attestation;

public class ZipSerializer : IEnvelopeCipher
{
    /// <summary>Packs the payload together with the timestamp and key entries into a ZIP archive.</summary>
    public byte[] CreateArchive(byte[] payload, System.Collections.Generic.IEnumerable<byte[]> timestamps, KeyEntry[] keyEntries)
    {
        using var outputZip = new MemoryStream();

        // The archive must be disposed before ToArray so that its central directory is written to
        // the stream.
        using (var outZip = new ZipArchive(outputZip, ZipArchiveMode.Update))
        {
            outZip.AddPayloadEntries(timestamps, keyEntries);

            var payEntry = outZip.CreateEntry(FormatRegistry.GetFormat(FormatKind.Cbc).GetName());
            using (var fileStream = new MemoryStream(payload))
            using (var entryStream = payEntry.Open())
                fileStream.CopyTo(entryStream);
        }

        // ToArray still works after the archive disposed the stream it wrapped, since a
        // MemoryStream keeps its buffer.
        return outputZip.ToArray();
    }

    /// <summary>Unpacks an archive made by <see cref="CreateArchive"/>.</summary>
    public EntryCollection ReadArchive(byte[] data)
    {
        var fileObj = new EntryCollection();
        using (var zipStream = new MemoryStream(data))
        using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
        {
            var entry = archive.GetEntry(FormatRegistry.FindFormatInArchive(archive).GetName());
            using (var dataStream = entry.Open())
            {
                var memoryStream = new MemoryStream();
                dataStream.CopyTo(memoryStream);
                fileObj.SetBytes(memoryStream.ToArray());
            }

            {
                // Numbered reading stops at the first gap; for example, entries 1, 2 and 4 yield
                // two chunks.
                fileObj.SetChunks(archive.ReadNumberedEntries(Messages.T()));
            }
            {
                var rBytes = archive.ReadNumberedEntries(Messages.t());
                fileObj.SetNames(rBytes.Select(Encoding.ASCII.GetString));
            }
            {
                var rBytes = archive.ReadNumberedEntries(Messages.U()).Select(Encoding.UTF8.GetString).ToList();
                // Values are set only when at least one exists, matching the writer, which writes
                // them only when some key entry has a value.
                if (rBytes.Count > 0)
                    fileObj.SetValues(rBytes);
            }
        }

        return fileObj;
    }

    byte[] IEnvelopeCipher.Seal(byte[] data, IEnumerable<byte[]> keys, KeyEntry[] items) => CreateArchive(data, keys, items);

    EntryCollection IEnvelopeCipher.Open(byte[] data) => ReadArchive(data);
}
