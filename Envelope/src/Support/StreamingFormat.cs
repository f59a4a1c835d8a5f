/*
 * Hands stream encryption and decryption to EncryptingStream and DecryptingStream, and decrypts
 * whole buffers through the same decrypt stream, with lengths from
 * StreamCrypto.CalculatePlaintextLength.
 */
using System.IO;
using Attestation;
using bc;
using Crypto;

namespace Support;

internal sealed class StreamingFormat : EncryptionFormat {
        public FormatKind GetKind() {
                return FormatKind.Streaming;
        }

        public string GetName() {
                return Messages.StreamingFormatName();
        }

        public Stream CreateEncryptStream(Stream output, byte[] key) {
                return new EncryptingStream(output, key);
        }

        public Stream CreateDecryptStream(Stream input, byte[] key) {
                return new DecryptingStream(input, key);
        }

        public byte[] DecryptBytes(byte[] key, byte[] data) {
                // The buffer is sized to the exact plaintext length; the checked cast throws
                // OverflowException above int.MaxValue.
                var plain = new byte[checked((int)GetPlainLength(data.Length))];
                using (var stream = CreateDecryptStream(new MemoryStream(data, false), key)) {
                        stream.ReadExactly(plain);
                        // ReadExactly throws if the stream runs short, and any further byte means
                        // more ciphertext than the length implies, which is rejected.
                        if (stream.ReadByte() != -1) {
                                throw new DecryptionException(Messages.TrailingCiphertext());
                        }
                }

                return plain;
        }

        public long GetPlainLength(long length) {
                return StreamCrypto.CalculatePlaintextLength(length);
        }
}
