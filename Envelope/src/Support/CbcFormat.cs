/*
 * Handles a format whose ciphertext starts with a random 16-byte IV and is 16 bytes longer again
 * than the plaintext, encrypting and decrypting through the GCM transforms wrapped in a
 * CryptoStream.
 */
using System.IO;
using System.Security.Cryptography;
using Attestation;
using bc;
using Crypto;
using Envelope;

namespace Support;

internal sealed class CbcFormat : EncryptionFormat {
        private const int IvSize = 16;
        private const int BlockSize = 16;

        public FormatKind GetKind() {
                return FormatKind.Cbc;
        }

        public string GetName() {
                return Messages.CbcFormatName();
        }

        public Stream CreateEncryptStream(Stream output, byte[] key) {
                var iv = new byte[IvSize];
                // A fresh IV is written in clear before any ciphertext, which is where
                // CreateDecryptStream reads it back.
                new Org.BouncyCastle.Security.SecureRandom().NextBytes(iv);
                output.Write(iv, 0, iv.Length);
                return new CryptoStream(output, new GcmEncryptTransform(iv, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key)), CryptoStreamMode.Write);
        }

        public Stream CreateDecryptStream(Stream input, byte[] key) {
                var iv = new byte[IvSize];
                // ReadExactly throws EndOfStreamException if fewer than 16 bytes are available.
                input.ReadExactly(iv);
                return new CryptoStream(input, new GcmDecryptor(iv, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key)), CryptoStreamMode.Read);
        }

        public byte[] DecryptBytes(byte[] key, byte[] data) {
                return HybridKeyWrapper.AesGcmDecrypt(key, data, null);
        }

        public long GetPlainLength(long length) {
                // Example: 100 bytes of ciphertext gives 100 - 16 - 16 = 68; anything under 32
                // bytes throws DecryptionException.
                if (length < (IvSize + BlockSize)) {
                        throw new DecryptionException(Messages.CiphertextTooShort());
                }

                return length - IvSize - BlockSize;
        }
}
