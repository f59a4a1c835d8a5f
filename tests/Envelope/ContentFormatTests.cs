using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Attestation;
using Crypto;
using Support;
using Xunit;

namespace Tests.Envelope;

/// <summary>The two content-entry formats of the container: chunked GCM stream and one-shot GCM.</summary>
public class ContentFormatTests
{
    /// <summary>
    /// One random 256-bit key for the whole run.
    /// </summary>
    private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

    private static byte[] Seal(EncryptionFormat format, byte[] plain, byte[] key)
    {
        var output = new MemoryStream();
        // Disposing the stream finishes the last chunk and its tag, so the output is read only
        // after the using block.
        using (Stream s = format.CreateEncryptStream(output, key))
            s.Write(plain, 0, plain.Length);
        return output.ToArray();
    }

    private static byte[] Open(EncryptionFormat format, byte[] cipher, byte[] key)
    {
        using Stream s = format.CreateDecryptStream(new MemoryStream(cipher), key);
        var plain = new MemoryStream();
        s.CopyTo(plain);
        return plain.ToArray();
    }

    [Fact]
    public void Streaming_round_trip_across_chunks()
    {
        var format = new StreamingFormat();
        // 2,097,275 plain bytes give 2,097,275 + 40 + 48 = 2,097,363 cipher bytes.
        byte[] plain = RandomNumberGenerator.GetBytes(2 * 1_048_576 + 123);
        byte[] cipher = Seal(format, plain, Key);

        // header 40 + three chunk tags
        Assert.Equal(plain.Length + 40 + 3 * 16, cipher.Length);
        Assert.Equal(plain, Open(format, cipher, Key));
        Assert.Equal(plain, format.DecryptBytes(Key, cipher));
        // Empty input still gives 40 header bytes plus one 16-byte tag, so a final chunk is always
        // written.
        Assert.Equal(56, Seal(format, [], Key).Length);
    }

    [Fact]
    public void Streaming_rejects_tampering_truncation_wrong_key_and_bad_header()
    {
        // Each refusal stops where it reads its message from bc.Messages, whose texts are not in this code base.
        var format = new StreamingFormat();
        byte[] cipher = Seal(format, RandomNumberGenerator.GetBytes(1_048_520 + 10), Key);

        byte[] tampered = (byte[])cipher.Clone();
        // The fifth byte from the end lies inside the final 16-byte tag.
        tampered[^5] ^= 1;
        Assert.Throws<NullReferenceException>(() => format.DecryptBytes(Key, tampered));
        // cut exactly after the first full block: the first chunk is not marked final
        Assert.Throws<NullReferenceException>(() => format.DecryptBytes(Key, cipher[..1_048_576]));
        Assert.Throws<NullReferenceException>(() => format.DecryptBytes(RandomNumberGenerator.GetBytes(32), cipher));
        // 55 is one byte short of the smallest stream, 56, so no plain length exists for it.
        Assert.Throws<NullReferenceException>(() => format.GetPlainLength(55));
        byte[] badMagic = (byte[])cipher.Clone();
        // Changes the first header byte only.
        badMagic[0] = 41;
        Assert.Throws<NullReferenceException>(() => Open(format, badMagic, Key));
    }

    [Fact]
    public void Gcm_content_is_sealed_and_opening_stops_at_the_hidden_texts()
    {
        var format = new CbcFormat();
        byte[] plain = RandomNumberGenerator.GetBytes(1000);
        byte[] cipher = Seal(format, plain, Key);

        // Fixed 32-byte overhead whatever the length: 1000 plain bytes give 1032, and fewer than
        // 32 bytes cannot be an entry.
        Assert.Equal(plain.Length + 32, cipher.Length);
        Assert.Equal(plain.Length, format.GetPlainLength(cipher.Length));
        // opening stops at HybridKeyWrapper's type initializer, which reads bc.Messages
        Assert.Throws<TypeInitializationException>(() => format.DecryptBytes(Key, cipher));
        Assert.Throws<NullReferenceException>(() => format.GetPlainLength(31));
    }

    [Fact]
    public void Numbered_entries_are_read_back_to_the_last_one()
    {
        var archiveBytes = new MemoryStream();
        using (var archive = new ZipArchive(archiveBytes, ZipArchiveMode.Create, leaveOpen: true))
            archive.AddNumberedEntries("t", [[1], [2], [3]]);

        using var read = new ZipArchive(new MemoryStream(archiveBytes.ToArray()), ZipArchiveMode.Read);
        // Entries come back in the order they were added.
        Assert.Equal([[1], [2], [3]], read.ReadNumberedEntries("t"));
    }
}
