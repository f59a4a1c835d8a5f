using System.IO;

namespace Crypto;

/// <summary>
/// One content-entry format: its kind and entry name, its encrypting and decrypting streams, a
/// one-shot decryption and the plaintext length a ciphertext of a given length holds.
/// </summary>
internal interface EncryptionFormat
{
    FormatKind GetKind();

    string GetName();

    Stream CreateEncryptStream(Stream output, byte[] key);

    Stream CreateDecryptStream(Stream input, byte[] key);

    byte[] DecryptBytes(byte[] key, byte[] data);

    long GetPlainLength(long length);
}
