using System;
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using bc;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Attestation;

/// <summary>
/// Chunked AES-256-GCM stream, bounded memory, stateless.
///
/// Layout:
///   header (40 bytes):
///     [0..1)   magic 0x28
///     [1..33)  random stream salt
///     [33..40) random nonce7
///   chunks of up to 1,048,560 plaintext bytes, each sealed with a 16-byte GCM tag; the first chunk
///     holds 1,048,520 bytes so that header and first chunk fill one 1 MiB block.
///   chunk key   = HKDF-SHA256(secret, salt, info)
///   chunk nonce = nonce7 || big-endian uint32 counter || final flag (0x00 non-final, 0x01 final)
///   The last chunk is the one shorter than a full block; an empty plaintext is a single tag-only chunk.
/// </summary>
internal static class StreamCrypto
{
    /// <summary>
    /// AES-256 key length in bytes.
    /// </summary>
    internal const int KeySize = 32;
    internal static readonly Byte[] HkdfInfo = Encoding.ASCII.GetBytes("lormeto-kd-crypt-v1");

    internal const int SaltSize = 32; // salt32
    internal const int NoncePrefixSize = 7;  // nonce7
    /// <summary>
    /// The magic byte value is itself the header size, 40.
    /// </summary>
    internal const int HeaderSize = 40; // total header size: 1 (magic) + 32 (salt) + 7 (nonce)
    internal const int TagSize = 16; // GCM tag
    internal const int ChunkSize = 1_048_576; // 2^20: framing block size
    internal const int PlainChunkSize = ChunkSize - TagSize;
    /// <summary>
    /// 1,048,560 − 40 = 1,048,520 plaintext bytes, the size of the first chunk.
    /// </summary>
    internal const int FinalPlainChunkSize = PlainChunkSize - 40;
    private const int NonceSize = 12; // AES-GCM nonce: nonce7 + counter (4 bytes) + final flag

    /// <summary>Exact plaintext size a well-formed stream of <paramref name="length"/> bytes holds,
    /// or throws if it is too short to hold a header and one tag.</summary>
    internal static long CalculatePlaintextLength(long length)
    {
        // Minimum is one empty chunk: 40 + 16
        if (length < (HeaderSize + TagSize))
            throw new PairingException(Messages.av());

        // Chunk count is the length divided by ChunkSize and rounded up. Because the header plus
        // the first chunk fill the first 1 MiB block exactly, every block holds one tag. For
        // example, length 56 gives 1 chunk and 0 bytes, and 1,048,577 gives 2 chunks and 1,048,577
        // − 40 − 32 = 1,048,505 bytes.
        long n = (length - 1) / ChunkSize + 1;
        return length - HeaderSize - n * TagSize;
    }

    internal static int GetCipherChunkSize(uint counter) // the first chunk shares its block with the header
    {
        if (counter != 0)
            return ChunkSize;
        else
            return 1_048_536;
    }

    internal static int GetPlainChunkSize(uint counter) // plaintext bytes per chunk (the first chunk is shorter)
    {
        if (counter != 0)
            return PlainChunkSize;
        else
            return FinalPlainChunkSize;
    }

    /// <summary>HKDF-SHA256 chunk key from the shared secret, salted with the stream salt.</summary>
    internal static KeyParameter DeriveKey(byte[] secret, byte[] salt)
    {
        // Each stream's random salt gives it a distinct key even under the same secret, so
        // counters restarting at 0 do not repeat a key and nonce pair.
        var prk = HKDF.DeriveKey(HashAlgorithmName.SHA256, secret, KeySize, salt, HkdfInfo);
        // The derived bytes are zeroed once KeyParameter holds its own copy.
        try { return new(prk); }
        finally { CryptographicOperations.ZeroMemory(prk); }
    }

    internal static AeadParameters CreateChunkParameters(KeyParameter key, byte[] noncePrefix, uint counter, bool isFinal)
    {
        byte[] nonce = new byte[NonceSize];
        noncePrefix.CopyTo(nonce, 0); // 7 bytes
        // Bytes 7 to 10 hold the counter, and byte 11 is overwritten with the final flag next.
        BinaryPrimitives.WriteUInt32BigEndian(nonce.AsSpan(7, 4), counter);

        // the final flag is the last nonce byte, so a truncated stream cannot pass as complete.
        nonce[NonceSize - 1] = (byte)(isFinal ? 1 : 0);

        // 128-bit tag, matching TagSize.
        return new(key, 128, nonce);
    }
}

/// <summary>
/// Read-only stream decrypting the <see cref="StreamCrypto"/> format chunk by chunk.
/// </summary>
/// <remarks>
/// A chunk is released for reading only once its GCM tag has authenticated. On any authentication
/// failure the chunk plaintext is zeroed and <see cref="PairingException"/> is thrown.
/// </remarks>
internal sealed class DecryptingStream : Stream
{
    private readonly Stream source;
    private readonly KeyParameter key;
    private readonly GcmBlockCipher cipher = new(new AesEngine());
    private readonly byte[] noncePrefix = new byte[StreamCrypto.NoncePrefixSize];
    /// <summary>
    /// One extra byte lets the reader look one byte past a full chunk.
    /// </summary>
    private readonly byte[] cipherBuffer = new byte[StreamCrypto.ChunkSize + 1];
    private readonly byte[] plainBuffer = new byte[StreamCrypto.PlainChunkSize];

    private uint counter;
    private bool finished;
    private bool disposed;
    /// <summary>
    /// carried is 0 or 1: the look-ahead byte already placed at cipherBuffer[0] for the next chunk.
    /// </summary>
    private int carried, available, position;

    internal DecryptingStream(Stream input, byte[] secret)
    {
        source = input;

        try
        {
            // The first byte must equal 40; anything else, including −1 at end of stream, is
            // refused before key derivation.
            int bom = source.ReadByte();
            if (bom != StreamCrypto.HeaderSize)
                throw new PairingCancelledException($"{Messages.aS()}{bom}{Messages.@as()}");
            var salt = new byte[StreamCrypto.SaltSize];
            if (ReadFully(salt, 0, salt.Length) < salt.Length ||
                ReadFully(noncePrefix, 0, noncePrefix.Length) < noncePrefix.Length)
                throw new PairingException(Messages.aT());

            key = StreamCrypto.DeriveKey(secret, salt);
        }
        catch
        {
            // The source is disposed on failure because the caller never receives a stream that
            // could own it.
            source.Dispose();
            throw;
        }
    }

    public override bool CanRead { get => !disposed; }
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();
    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        ObjectDisposedException.ThrowIf(disposed, this);
        if (count == 0) return 0;
        while (position == available) if (finished) return 0; else ReadChunk();

        int n = Math.Min(count, available - position);
        Buffer.BlockCopy(plainBuffer, position, buffer, offset, n);
        position += n;
        return n;
    }

    public override void Flush() { }

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing) {
        if (disposing && !disposed)
        {
            disposed = true;
            CryptographicOperations.ZeroMemory(plainBuffer);
            source.Dispose();
        }
        base.Dispose(disposing);
    }

    private void ReadChunk()
    {
        int p = StreamCrypto.GetCipherChunkSize(counter);
        // Asks for p+1 bytes in total, including the carried byte. Getting at most p means end of
        // input, so this chunk is the last one.
        int got = carried + ReadFully(cipherBuffer, carried, p + 1 - carried);
        bool final = got <= p;
        // one byte past a full chunk is read ahead to tell whether this chunk is the last
        int need = final ? got : p;
        // A chunk shorter than a tag, including the bytes missing after the header, cannot be
        // authenticated.
        if (need < StreamCrypto.TagSize)
            throw new PairingException($"{Messages.at()}{counter}{Messages.aU()}");
        // Repeating the counter would reuse (key,nonce), breaking GCM
        if (!final && counter == uint.MaxValue)
            throw new PairingException(Messages.au());

        // The final flag comes from what was read. A stream cut at a chunk boundary decrypts with
        // the wrong flag and fails the tag check.
        cipher.Init(false, StreamCrypto.CreateChunkParameters(key, noncePrefix, counter, final));
        try
        {
            int outN = cipher.ProcessBytes(cipherBuffer, 0, need, plainBuffer, 0);
            // DoFinal checks the tag; until then plainBuffer is not exposed, because position and
            // available change only after success.
            outN += cipher.DoFinal(plainBuffer, outN);
            position = 0;
            available = outN;
        }
        catch (InvalidCipherTextException)
        {
            CryptographicOperations.ZeroMemory(plainBuffer);
            throw new PairingException($"{Messages.at()}{counter}{Messages.aV()}");
        }

        counter++;
        finished = final;
        carried = final ? 0 : 1;
        if (!final)
            cipherBuffer[0] = cipherBuffer[p];
    }

    /// <summary>
    /// Returns fewer than count bytes only at end of input.
    /// </summary>
    private int ReadFully(byte[] buffer, int offset, int count)
    {
        int total = 0;
        while (total < count)
        {
            int n = source.Read(buffer, offset + total, count - total);
            if (n == 0)
                break;
            total += n;
        }
        return total;
    }
}

/// <summary>
/// Encrypting counterpart of <see cref="DecryptingStream"/> with the same header, key derivation
/// and chunk framing, so <see cref="DecryptingStream"/> reads its output unchanged.
/// </summary>
internal sealed class EncryptingStream : Stream
{
    private readonly Stream destination;
    private readonly KeyParameter key;
    private readonly GcmBlockCipher cipher = new(new AesEngine());
    private readonly byte[] noncePrefix = new byte[StreamCrypto.NoncePrefixSize];
    private readonly byte[] cipherBuffer = new byte[StreamCrypto.ChunkSize];
    private readonly byte[] plainBuffer = new byte[StreamCrypto.PlainChunkSize];

    private int buffered;
    private uint counter;
    private bool disposed;

    internal EncryptingStream(Stream output, byte[] secret)
    {
        destination = output;
        try
        {
            // Fresh salt and nonce prefix for every stream, from SecureRandom.
            Random rng = new SecureRandom();
            byte[] salt = new byte[StreamCrypto.SaltSize];
            rng.NextBytes(salt);
            rng.NextBytes(noncePrefix);

            key = StreamCrypto.DeriveKey(secret, salt);
            // Header bytes: 40, then the salt, then the nonce prefix, matching what
            // DecryptingStream reads.
            destination.WriteByte(StreamCrypto.HeaderSize);
            destination.Write(salt, 0, salt.Length);
            destination.Write(noncePrefix, 0, noncePrefix.Length);
        }
        catch
        {
            destination.Dispose();
            throw;
        }
    }

    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => !disposed;
    public override long Length => throw new NotSupportedException();
    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        ObjectDisposedException.ThrowIf(disposed, this);

        while (count > 0)
        {
            // Chunk 0 holds 1,048,520 bytes and later chunks hold 1,048,560, so the header and
            // chunk 0 fill one block.
            int capacity = StreamCrypto.GetPlainChunkSize(counter);
            // A full buffer is sealed as non-final only once more data arrives. A plaintext ending
            // exactly at a boundary is therefore sealed as final at full size, which the reader
            // sees because no byte follows.
            if (buffered == capacity)
            {
                WriteChunk(false);
                capacity = StreamCrypto.GetPlainChunkSize(counter);
            }

            int n = Math.Min(count, capacity - buffered);
            Buffer.BlockCopy(buffer, offset, plainBuffer, buffered, n);
            buffered += n;
            offset += n;
            count -= n;
        }
    }

    public override void Flush() => destination.Flush();

    public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing && !disposed)
        {
            disposed = true;
            // Dispose always writes the final chunk, which is tag-only if nothing is buffered, so
            // output of an empty write is 56 bytes.
            try { WriteChunk(true); }
            finally { CryptographicOperations.ZeroMemory(plainBuffer); destination.Dispose(); }
        }
        base.Dispose(disposing);
    }

    private void WriteChunk(bool final)
    {
        // A non-final block at counter 2^32-1 would reuse (key,nonce) — refuse rather than truncate.
        if (!final && counter == uint.MaxValue)
            throw new InvalidOperationException(Messages.au());

        cipher.Init(true, StreamCrypto.CreateChunkParameters(key, noncePrefix, counter, final));
        int n = cipher.ProcessBytes(plainBuffer, 0, buffered, cipherBuffer, 0);
        n += cipher.DoFinal(cipherBuffer, n);
        destination.Write(cipherBuffer, 0, n);
        counter++;
        buffered = 0;
    }
}
