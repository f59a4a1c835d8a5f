using System;
using System.Collections.Generic;
using System.IO;

using Crypto;
using Attestation;
using bc;
using LanroRen.Core;

using Microsoft.Extensions.Logging;

namespace Envelope
{
    /// <summary>
    /// RSA/AES implementation of the envelope cipher contract.
    /// </summary>
    public class EnvelopeDecryptor : IHybridCipher
    {

        private readonly IEnvelopeCipher lSEncDecKey;
        private readonly KeyConfiguration rSAKeyPair;
        private readonly IKeyMaterial aESHandle;
        private readonly ISymmetricCipher intHandle;
        private readonly ILogger<EnvelopeDecryptor> ZLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeDecryptor"/> class.
        /// </summary>
        /// <param name="handlers">The value for handlers.</param>
        /// <param name="logger">The value for logger.</param>
        public EnvelopeDecryptor(IKeyRing handlers, ILogger<EnvelopeDecryptor> logger)
        {
            this.lSEncDecKey = handlers.GetEnvelopeCipher();
            this.rSAKeyPair = handlers.GetRecipient();
            this.aESHandle = handlers.GetMaterial();
            this.intHandle = handlers.GetSymmetricCipher();
            this.ZLog = logger;
        }

        /// <summary>
        /// Produces encrypted output using the supplied recipient keys.
        /// </summary>
        /// <param name="decryptedPayload">The value for decryptedPayload.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public byte[] Encrypt(byte[] decryptedPayload, params KeyEntry[] publicKeyList)
        {
            var aesKey = aESHandle.GetKeyBytes();
            var encryptedPayload = HybridKeyWrapper.AesGcmEncrypt(aesKey, decryptedPayload, null);

            var recipients = new List<KeyEntry>(publicKeyList);
            // When a primary key pair is loaded its public key is added as a recipient, so the
            // holder of that pair can always open what this method seals.
            if (((IKeyHolder)rSAKeyPair)?.KeyPair != null)
            {
                KeyEntry primary = new KeyEntry();
                primary.SetKey(((IKeyHolder)rSAKeyPair).ExportPublic(RsaKeyType.Standard));
                recipients.Add(primary);
            }

            // The disk key is added too when available, which can give two recipients beyond those
            // supplied.
            if (rSAKeyPair?.IsActive ?? false)
            {
                recipients.Add(rSAKeyPair.GetPublicKey());
            }

            var exKeys = HybridKeyWrapper.WrapKeyForAll(recipients, aesKey);
            var output = lSEncDecKey.Seal(encryptedPayload, exKeys, recipients.ToArray());
            // The header text is prepended last, so it lies outside the encrypted structure.
            return intHandle.Transform(output);
        }

        /// <summary>
        /// Produces encrypted output from a stream using the supplied recipient keys.
        /// </summary>
        /// <param name="encryptedStream">The stream containing the payload data.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public byte[] EncryptStream(Stream encryptedStream, params KeyEntry[] publicKeyList)
        {
            using (var memStream = new MemoryStream())
            {
                encryptedStream.CopyTo(memStream);
                var encBytes = memStream.ToArray();

                // Input that already starts with the header is refused, so a sealed envelope is
                // not sealed again through this path.
                if (intHandle.Verify(encBytes))
                {
                    throw new PairingExpiredException(Messages.TamperedFile());
                }

                return this.Encrypt(encBytes, publicKeyList);
            }
        }

        /// <summary>
        /// Decrypts the payload and returns the recipients it was sealed for.
        /// </summary>
        /// <param name="encryptedPayLoad">The value for encryptedPayLoad.</param>
        /// <param name="publicKeyList">The out public key list.</param>
        public byte[] DecryptBytes(byte[] encryptedPayLoad, out KeyEntry[] publicKeyList)
        {
            // The header is checked before it is stripped, because StripHeader drops the first 5
            // bytes without looking at them.
            intHandle.Wipe(encryptedPayLoad);
            var origin = intHandle.Compute(encryptedPayLoad);
            var nonceToEnKeysPair = lSEncDecKey.Open(origin);
            // A null key means none of the wrapped keys could be unwrapped with the loaded key
            // pairs.
            var decryptedAESKey = HybridKeyWrapper.TryUnwrapCore(rSAKeyPair, nonceToEnKeysPair.GetChunks(), null, null, false);
            if (decryptedAESKey == null)
            {
                throw new DecryptionException(Messages.KeyRecoveryFailed());
            }

            publicKeyList = nonceToEnKeysPair.BuildEntries();
            // The decryption format is chosen from the stripped envelope bytes, not from a caller
            // setting.
            return FormatRegistry.DetectFormat(origin).DecryptBytes(decryptedAESKey, nonceToEnKeysPair.GetBytes());
        }

        /// <summary>
        /// Decrypts the payload read from a stream and returns the recipients it was sealed for.
        /// </summary>
        /// <param name="encryptedStream">The stream containing encrypted payload data.</param>
        /// <param name="publicKeyList">The out public key list.</param>
        public byte[] DecryptStream(Stream encryptedStream, out KeyEntry[] publicKeyList)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                encryptedStream.CopyTo(memStream);
                return this.DecryptBytes(memStream.ToArray(), out publicKeyList);
            }
        }

        /// <summary>
        /// Decrypts the payload read from a stream and encrypts it again for the supplied recipient keys.
        /// </summary>
        /// <param name="encryptedStream">The stream containing encrypted payload data.</param>
        /// <param name="publicKeyList">The recipient public keys.</param>
        public byte[] ReencryptStream(Stream encryptedStream, params KeyEntry[] publicKeyList)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                encryptedStream.CopyTo(memStream);
                var encBytes = memStream.ToArray();

                // Same sequence as DecryptBytes, but the new envelope is sealed for the supplied
                // recipients plus the locally held keys that Encrypt adds.
                intHandle.Wipe(encBytes);
                var origin = intHandle.Compute(encBytes);
                var nonceToEnKeysPair = lSEncDecKey.Open(origin);
                var decryptedAESKey = HybridKeyWrapper.TryUnwrapCore(rSAKeyPair, nonceToEnKeysPair.GetChunks(), null, null, false);
                if (decryptedAESKey == null)
                {
                    throw new DecryptionException(Messages.ReencryptKeyRecoveryFailed());
                }

                var decryptedPayload = FormatRegistry.DetectFormat(origin).DecryptBytes(decryptedAESKey, nonceToEnKeysPair.GetBytes());
                return this.Encrypt(decryptedPayload, publicKeyList);
            }
        }

        /// <summary>
        /// Reads the recipients from a decrypting reader and disposes the reader.
        /// </summary>
        /// <param name="reader">The decrypting reader.</param>
        public IEnumerable<KeyEntry> ExtractRecipients(IKeyStream reader)
        {
            IEnumerable<KeyEntry> recipients = reader.Recipients;
            ((IDisposable)reader).Dispose();
            return recipients;
        }

        byte[] IHybridCipher.Encrypt(Stream input, params KeyEntry[] publicKeyList) => EncryptStream(input, publicKeyList);

        byte[] IHybridCipher.Decrypt(Stream input, out KeyEntry[] publicKeys) => DecryptStream(input, out publicKeys);

        byte[] IHybridCipher.Decrypt(byte[] data, out KeyEntry[] publicKeys) => DecryptBytes(data, out publicKeys);

        byte[] IHybridCipher.EncryptLegacy(Stream input, params KeyEntry[] publicKeyList) => ReencryptStream(input, publicKeyList);

        IEnumerable<KeyEntry> IHybridCipher.ListRecipients(IKeyStream keyStream) => ExtractRecipients(keyStream);
    }
}
