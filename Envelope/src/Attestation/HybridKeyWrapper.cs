using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Attestation
{
    public static class HybridKeyWrapper
    {
        private const int MlKemCiphertextLength = 1568;
        private const int KeySize = 32;
        private static readonly byte[] HkdfInfo;
        private static readonly MLKemAlgorithm KemAlgorithm;
        private static readonly PbeParameters KeyPbeParameters;
        private static bool IsMlKemSupported()
        {
            return MLKem.IsSupported;
        }
        private static string GetProviderName()
        {
            return bc.Messages.ac();
        }
        private static Crypto.KemKeyBase GenerateKemKey()
        {
            return new MlKemKey(MLKem.GenerateKey(KemAlgorithm));
        }
        private static Crypto.KemKeyBase ImportPrivateKemKey(string pem, string password)
        {
            var (label, data) = SplitPemLabelAndData(pem);

            // The label decides whether the password is used; for an unencrypted label the
            // password is ignored.
            return new MlKemKey(label switch
            {
                var encryptedLabel when encryptedLabel == bc.Messages.aD() =>
                    MLKem.ImportEncryptedPkcs8PrivateKey(password, data),
                _ => MLKem.ImportPkcs8PrivateKey(data)
            });
        }
        private static Crypto.KemKeyBase ImportPublicKemKey(string pem)
        {
            return new MlKemKey(MLKem.ImportSubjectPublicKeyInfo(SplitPemLabelAndData(pem).data));
        }
        private static (byte[] Ciphertext, byte[] SharedSecret) Encapsulate(Crypto.KemKeyBase key)
        {
            AsMlKemKey(key).Kem.Encapsulate(out var cipher, out var secret);

            return (cipher, secret);
        }
        private static byte[] Decapsulate(Crypto.KemKeyBase key, byte[] ciphertext)
        {
            return AsMlKemKey(key).Kem.Decapsulate(ciphertext);
        }
        public static string ExportPublicKeyPem(Crypto.KemKeyBase key)
        {
            return AsMlKemKey(key).Kem.ExportSubjectPublicKeyInfoPem();
        }
        public static string ExportPrivateKeyPem(Crypto.KemKeyBase key)
        {
            return AsMlKemKey(key).Kem.ExportPkcs8PrivateKeyPem();
        }
        private static string ExportEncryptedPrivateKeyWithPublicPem(Crypto.KemKeyBase key, string password)
        {
            var kem = AsMlKemKey(key).Kem;

            return kem.ExportEncryptedPkcs8PrivateKeyPem(password, KeyPbeParameters) + bc.Messages.ad() + kem.ExportSubjectPublicKeyInfoPem();
        }
        public static Org.BouncyCastle.X509.X509Certificate ParseCertificate(byte[] data)
        {
            return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(data);
        }
        public static Org.BouncyCastle.X509.X509Certificate ParseCertificateForKey(string certificatePem, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair)
        {
            if (keyPair == null || string.IsNullOrWhiteSpace(certificatePem)) return null;

            var cert = ParseCertificate(System.Text.Encoding.ASCII.GetBytes(certificatePem));

            // Returns null, not an exception, when the certificate's key differs from the pair's
            // public key.
            return cert != null && CertificateMatchesKey(cert, keyPair.Public) ? cert : null;
        }
        public static bool CertificateMatchesKey(Org.BouncyCastle.X509.X509Certificate certificate, Org.BouncyCastle.Crypto.AsymmetricKeyParameter publicKey)
        {
            return publicKey != null && certificate.GetPublicKey().Equals(publicKey);
        }
        public static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair ReadKeyPairPem(string pem, string password)
        {
            using var reader = new System.IO.StringReader(pem);
            return ReadKeyPair(reader, password);
        }
        public static Microsoft.IdentityModel.Tokens.SecurityKey ToRsaSecurityKey(Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair)
        {
            // Throws NullReferenceException unless the private key is an RSA CRT key.
            var key = keyPair.Private as Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters;
            // Byte lengths for RSAParameters: Modulus and D padded to the modulus length, CRT
            // parts to half of it, rounded up. For 3072 bits: 384 and 192 bytes. .NET import
            // requires these exact relative sizes.
            var length = (key.Modulus.BitLength + 7) / 8;
            var halfLength = (length + 1) / 2;
            var rsaParameters = new System.Security.Cryptography.RSAParameters
            {
                Modulus = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(length, key.Modulus),
                Exponent = key.PublicExponent.ToByteArrayUnsigned(),
                D = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(length, key.Exponent),
                P = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(halfLength, key.P),
                Q = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(halfLength, key.Q),
                DP = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(halfLength, key.DP),
                DQ = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(halfLength, key.DQ),
                InverseQ = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(halfLength, key.QInv)
            };

            var rsa = RSA.Create();

            rsa.ImportParameters(rsaParameters);

            return new Microsoft.IdentityModel.Tokens.RsaSecurityKey(rsa);
        }
        public static string CreateTokenFromKeyPair(Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair, string primaryClaim, string secondaryClaim = null)
        {
            return CreateToken(ToRsaSecurityKey(keyPair), primaryClaim, secondaryClaim);
        }
        public static string CreateToken(Microsoft.IdentityModel.Tokens.SecurityKey key, string primaryClaim, string secondaryClaim = null)
        {
            var creds = new Microsoft.IdentityModel.Tokens.SigningCredentials(key, bc.Messages.aE());

            // Construct claims
            var claims = new List<System.Security.Claims.Claim> {
                                        new(bc.Messages.ae(), bc.Messages.aF()) };
            if (primaryClaim != null)
            {
                claims.Add(new(bc.Messages.af(), primaryClaim));
            }
            if (secondaryClaim != null)
            {
                claims.Add(new(bc.Messages.aG(), secondaryClaim));
            }
            var now = DateTime.UtcNow;
            var rawToken = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(
                claims: claims,
                notBefore: now.AddMinutes(-2),
                expires: now.AddHours(1),
                signingCredentials: creds);

            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            return handler.WriteToken(rawToken);
        }
        public static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair ReadKeyPair(System.IO.TextReader reader, string password)
        {
            return ReadPemContent(reader, password) is Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair ? keyPair : throw new InvalidOperationException(bc.Messages.ag());
        }
        private static object ReadPemContent(System.IO.TextReader reader, string password)
        {
            Org.BouncyCastle.OpenSsl.PemReader pemReader;

            // Parse the key
            if (string.IsNullOrEmpty(password))
            {
                pemReader = new Org.BouncyCastle.OpenSsl.PemReader(reader);
            }
            else
            {
                pemReader = new Org.BouncyCastle.OpenSsl.PemReader(reader, new Envelope.PasswordProvider(password));
            }
            return pemReader.ReadObject();
        }
        public static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair ParseKeyPair(string pem)
        {
            object keyObj;
            try
            {
                using var reader = new System.IO.StringReader(pem);
                keyObj = ReadPemContent(reader, null);
            }
            catch (IOException ex)
            {
                throw new InvalidOperationException(bc.Messages.aH(), ex);
            }

            if (keyObj is Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair) return pair;
            // A bare RSA private key is paired with a public key rebuilt from its modulus and
            // public exponent.
            if (keyObj is Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters priv) return new(new Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters(false, priv.Modulus, priv.PublicExponent), priv);

            throw new InvalidOperationException(bc.Messages.aH());
        }
        public static byte[] AesGcmDecrypt(byte[] keyBytes, byte[] data, byte[] associatedText = null)
        {
            var aesCipher = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
            var key = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(keyBytes);

            byte[] iv = new byte[aesCipher.GetBlockSize()];
            // Input must be the IV (one block, 16 bytes) followed by ciphertext and 128-bit tag,
            // as AesGcmEncrypt produces; shorter input makes the array size negative and throws.
            byte[] cipherBytes = new byte[data.Length - iv.Length];

            // Copy iv and the rest of the cipher text. The cipher text is prefixed with the iv.
            Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
            Buffer.BlockCopy(data, iv.Length, cipherBytes, 0, cipherBytes.Length);

            var cipherParams = new Org.BouncyCastle.Crypto.Parameters.AeadParameters(key, 128, iv, associatedText);
            aesCipher.Init(false, cipherParams);
            byte[] plainBytes = new byte[aesCipher.GetOutputSize(cipherBytes.Length)];

            int retLen = aesCipher.ProcessBytes(cipherBytes, 0, cipherBytes.Length, plainBytes, 0);
            // DoFinal verifies the 128-bit tag and throws on mismatch, so the buffer is returned
            // only for authentic data. The associated text must match what was used when
            // encrypting.
            _ = aesCipher.DoFinal(plainBytes, retLen);

            return plainBytes;
        }
        public static byte[] RsaOaepDecryptAny(Org.BouncyCastle.Crypto.AsymmetricKeyParameter privateKey, System.Collections.Generic.IEnumerable<byte[]> encodedSessionKeys)
        {
            byte[] aesKey = null;
            // Every entry is tried even after a success, and a later success overwrites an earlier
            // one; failures are only logged. The exception is thrown only when no entry decrypted.
            foreach (byte[] encodedSessionKey in encodedSessionKeys)
            {
                try
                {
                    aesKey = RsaOaepDecrypt(privateKey, encodedSessionKey);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(bc.Messages.ah() + ex.Message);
                }
            }

            return aesKey != null ? aesKey : throw new Crypto.DecryptionException(bc.Messages.aI());
        }
        public static byte[] RsaOaepDecrypt(Org.BouncyCastle.Crypto.AsymmetricKeyParameter privateKey, byte[] data)
        {
            // OAEP with SHA-256 for both hash and MGF1; it must match RsaOaepEncrypt and the .NET
            // OaepSHA256 padding used by WrapKeyCore.
            var rsaCipher = new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), null);

            rsaCipher.Init(false, privateKey);

            // Decrypt the session key
            return rsaCipher.ProcessBlock(data, 0, data.Length);
        }
        public static System.Collections.Generic.List<byte[]> WrapKeyForAll(System.Collections.Generic.IEnumerable<string> publicKeyPems, byte[] sessionKey)
        {
            return WrapKeyForAll(publicKeyPems.Select(pem => ParseRsaPublicKeyPem(pem)), sessionKey);
        }
        public static byte[] AesGcmEncrypt(byte[] keyBytes, byte[] data, byte[] associatedText = null)
        {
            var aesCipher = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
            var key = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(keyBytes);

            // Generate a 16-byte Initialization Vector (IV) for AES-GCM
            var iv = new byte[aesCipher.GetBlockSize()];
            new Org.BouncyCastle.Security.SecureRandom().NextBytes(iv);

            var cipherParams = new Org.BouncyCastle.Crypto.Parameters.AeadParameters(key, 128, iv, associatedText);

            aesCipher.Init(true, cipherParams);
            var cipherBytes = new byte[aesCipher.GetOutputSize(data.Length)];

            var retLen = aesCipher.ProcessBytes(data, 0, data.Length, cipherBytes, 0);
            _ = aesCipher.DoFinal(cipherBytes, retLen);

            // Output is IV || ciphertext || tag, e.g. 16 + 32 + 16 = 64 bytes for a 32-byte input.
            var result = new byte[iv.Length + cipherBytes.Length];

            Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
            Buffer.BlockCopy(cipherBytes, 0, result, iv.Length, cipherBytes.Length);

            return result;
        }
        /// <summary>
        /// Despite the name this encrypts: the session key is RSA-OAEP wrapped once per public key,
        /// in input order.
        /// </summary>
        public static System.Collections.Generic.List<byte[]> WrapKeyForAll(System.Collections.Generic.IEnumerable<Org.BouncyCastle.Crypto.AsymmetricKeyParameter> publicKeys, byte[] sessionKey)
        {
            var rsaCipher = new System.Collections.Generic.List<byte[]>();
            foreach (var key in publicKeys)
            {
                rsaCipher.Add(RsaOaepEncrypt(key, sessionKey));
            }

            return rsaCipher;
        }
        public static byte[] RsaOaepEncrypt(Org.BouncyCastle.Crypto.AsymmetricKeyParameter publicKey, byte[] data)
        {
            var key = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)publicKey;
            var rsaCipher = new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), new Org.BouncyCastle.Crypto.Digests.Sha256Digest(), null);

            rsaCipher.Init(true, key);

            // Encrypt the session key
            return rsaCipher.ProcessBlock(data, 0, data.Length);
        }
        internal static byte[] GenerateAesKey()
        {
            const int AesKeyLength = 256;

            // Generate the AES session key
            var aesKeyGenerator = new Org.BouncyCastle.Crypto.CipherKeyGenerator();

            aesKeyGenerator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), AesKeyLength));

            return aesKeyGenerator.GenerateKey();
        }

        public static Org.BouncyCastle.Crypto.AsymmetricKeyParameter ParseRsaPublicKeyPem(string pem)
        {
            using var rsaReader = new System.IO.StringReader(pem);

            var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(rsaReader);

            return (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)pemReader.ReadObject();
        }
        /// <summary>
        /// Recipients with an ML-KEM key get the hybrid blob; others get plain RSA-OAEP. Output
        /// order follows the recipients.
        /// </summary>
        public static System.Collections.Generic.List<byte[]> WrapKeyForAll(System.Collections.Generic.IEnumerable<KeyEntry> recipients, byte[] sessionKey)
        {
            var sessions = new System.Collections.Generic.List<byte[]>();
            foreach (var recipient in recipients)
            {
                if (recipient.GetValue() != null)
                {
                    sessions.Add(WrapKey(ExportRsaPublicKeyDer(recipient.GetKey()), recipient.GetValue(), sessionKey));
                }
                else
                {
                    sessions.Add(RsaOaepEncrypt(ParseRsaPublicKeyPem(recipient.GetKey()), sessionKey));
                }
            }
            return sessions;
        }
        internal static byte[] TryUnwrapAny(KeyConfiguration configuration,
                                System.Collections.Generic.IEnumerable<byte[]> wrappedKeys,
                                System.Collections.Generic.IEnumerable<KeyEntry> entries,
                                AttestationOptions options,
                                KeyProvider provider,
                                System.Collections.Generic.IEnumerable<CertificateEntry> certificates,
                                bool strict)
        {
            // The configured key, X25519 path and certificate provider are tried first; only if
            // all give null are the key entries selected by options tried, each without a provider
            // and non-strict.
            return TryUnwrapCore(configuration, wrappedKeys, provider, certificates, strict) ?? TryUnwrapWithKeys(options, entries, wrappedKeys);
        }

        internal static byte[] TryUnwrapWithKeys(AttestationOptions options, System.Collections.Generic.IEnumerable<KeyEntry> entries, System.Collections.Generic.IEnumerable<byte[]> wrappedKeys)
        {
            if (options == null || wrappedKeys == null || entries == null) return null;

            foreach (var candidate in options.ResolveRecipients(entries))
            {
                var contentKeyFromTransports = TryUnwrapCore(candidate, wrappedKeys, null, null, false);

                if (contentKeyFromTransports != null) return contentKeyFromTransports;
            }

            return null;
        }

        internal static byte[] TryUnwrapCore(KeyConfiguration configuration,
                                 System.Collections.Generic.IEnumerable<byte[]> wrappedKeys,
                                 KeyProvider provider,
                                 System.Collections.Generic.IEnumerable<CertificateEntry> certificates,
                                 bool strict)
        {
            var allowX25519Unwrap = configuration?.IsRevoked == true;

            // Each wrapped key is tried with the configured RSA private key; a failure on all of
            // them is swallowed here unless strict mode has no other path to fall back on.
            if ((configuration != null ? ((IKeyHolder)configuration).KeyPair?.Private : null) != null && wrappedKeys != null)
            {
                try
                {
                    return RsaOaepDecryptAny(((IKeyHolder)configuration).KeyPair.Private, wrappedKeys);
                }
                catch (Crypto.DecryptionException)
                {
                    // Rethrow only when strict and neither the X25519 path nor a provider could
                    // still produce a key; otherwise fall through to those.
                    if (strict && !allowX25519Unwrap && provider == null) throw;
                }
            }

            if (allowX25519Unwrap && wrappedKeys != null)
            {
                foreach (var wrappedKey in wrappedKeys)
                {
                    // Only reached when the configuration allows X25519 unwrap; the first non-null
                    // result wins.
                    var aesKey = configuration.DeriveKey(wrappedKey, KeySize);

                    if (aesKey != null) return aesKey;
                }
            }

            if (provider != null)
            {
                // A null certificate list is treated as empty, so a provider with no certificates
                // yields null.
                foreach (var candidate in certificates ?? [])
                {
                    var aesKey = provider.Serialize(candidate);

                    if (aesKey != null) return aesKey;
                }
            }

            return null;
        }




        // --- Block 1: RSA key import / export ---

        /// <summary>
        /// Imports an RSA public key from PEM format.
        /// </summary>
        /// <param name="pem">RSA public key in PEM format.</param>
        /// <remarks>
        /// Imports an RSA public key from PEM and returns its DER encoding.
        /// </remarks>
        public static byte[] ExportRsaPublicKeyDer(string pem)
        {
            using var rsa = RSA.Create();
            rsa.ImportFromPem(pem.AsSpan());

            return rsa.ExportRSAPublicKey();
        }
        /// <summary>
        /// Imports an RSA private key from PEM format.
        /// </summary>
        /// <param name="pem">RSA private key in PEM format.</param>
        /// <remarks>
        /// Imports an RSA private key from PEM and returns its DER encoding.
        /// </remarks>
        public static byte[] ExportRsaPrivateKeyDer(string pem)
        {
            using var rsa = RSA.Create();
            rsa.ImportFromPem(pem.AsSpan());

            return rsa.ExportRSAPrivateKey();
        }

        // --- Block 2: Key wrap with Microsoft ML-KEM and AES-GCM ---
        internal static (string label, byte[] data) SplitPemLabelAndData(string pem)
        {
            var fields = PemEncoding.Find(pem.AsSpan());

            var label = pem[fields.Label].ToString();
            var data = Convert.FromBase64String(pem[fields.Base64Data].ToString());

            return (label, data);
        }

        public static bool IsSupported => IsMlKemSupported();

        public static string ProviderName => GetProviderName();

        private static void EnsureSupported()
        {
            if (!IsMlKemSupported()) throw new Crypto.CryptoException(bc.Messages.ai());
        }

        public static Crypto.KemKeyBase CreateKemKey()
        {
            EnsureSupported();
            return GenerateKemKey();
        }

        private static byte[] DeriveKek(byte[] transportedSecret, byte[] sharedSecret)
        {
            // Concatenation order (transported value first, then KEM secret) and HkdfInfo are part
            // of the wire format; changing either makes existing wrapped keys undecryptable.
            // Output is always KeySize (32) bytes, an AES-256 key.
            var result = new byte[transportedSecret.Length + sharedSecret.Length];
            Buffer.BlockCopy(transportedSecret, 0, result, 0, transportedSecret.Length);
            Buffer.BlockCopy(sharedSecret, 0, result, transportedSecret.Length, sharedSecret.Length);

            return HKDF.DeriveKey(HashAlgorithmName.SHA256, result, KeySize, info: HkdfInfo);
        }

        // Wraps a key using RSA-OAEP + ML-KEM + AES-GCM. Returns the wrapped key blob.
        internal static byte[] WrapKey(byte[] rsaPublicKey, string mlKemPublicKeyPem, byte[] key)
        {
            EnsureSupported();

            using var kemPublicKey = ImportPublicKemKey(mlKemPublicKeyPem);
            return WrapKeyCore(rsaPublicKey, kemPublicKey, key);
        }
        // --- Block 3: Key wrap and unwrap using objects---

        /// <summary>
        /// Wraps a content encryption key using RSA-OAEP key transport together with an
        /// ephemeral ML-KEM encapsulation and AES-GCM wrapping.
        /// </summary>
        private static byte[] WrapKeyCore(byte[] rsaPublicKey, Crypto.KemKeyBase mlKemKey, byte[] key)
        {
            EnsureSupported();

            var info = RandomNumberGenerator.GetBytes(KeySize);

            using var rsa = RSA.Create();
            rsa.ImportRSAPublicKey(rsaPublicKey, out _);

            var wrappedInfo = rsa.Encrypt(info, RSAEncryptionPadding.OaepSHA256);

            // Encapsulate returns (ciphertext, shared secret) in that order, so here ek is the KEM
            // ciphertext that goes into the blob and ct is the shared secret that feeds the KEK.
            var (ek, ct) = Encapsulate(mlKemKey);
            // The KEK binds both halves: the RSA-transported random value and the ML-KEM output,
            // so recovering the key needs both the RSA private key and the ML-KEM private key.
            // UnwrapKey must pass the same two inputs in the same order to DeriveKek.
            var kek = DeriveKek(info, ct);
            // A fresh 12-byte nonce per wrap; the KEK is also new each call because info and the
            // KEM secret are random.
            var nonce = RandomNumberGenerator.GetBytes(12);
            var ciphertext = new byte[key.Length];
            var tag = new byte[16];

            using var aesGcm = new AesGcm(kek, 16);

            aesGcm.Encrypt(nonce, key, ciphertext, tag);

            // The RSA block length is stored as a ushort, so it must fit in 16 bits; a 3072-bit
            // key gives 384 bytes.
            var algLenBytes = BitConverter.GetBytes((ushort)wrappedInfo.Length);
            var output = new byte[algLenBytes.Length + wrappedInfo.Length + ek.Length + nonce.Length + ciphertext.Length + tag.Length];
            var offset = 0;

            WriteBytes(output, ref offset, algLenBytes);
            WriteBytes(output, ref offset, wrappedInfo);
            WriteBytes(output, ref offset, ek);
            WriteBytes(output, ref offset, nonce);
            WriteBytes(output, ref offset, ciphertext);
            WriteBytes(output, ref offset, tag);

            return output;
        }
        /// <summary>
        /// Unwraps a content encryption key that was wrapped with an RSA‑OAEP / ML‑KEM / AES‑GCM
        /// construction.  The <paramref name="wrapped"/> buffer must follow the layout produced
        /// by <see cref="WrapKeyCore(byte[], Crypto.KemKeyBase, byte[])"/>.
        /// </summary>
        /// <param name="rsaPrivateKey">The DER-encoded RSA private key of the recipient.</param>
        /// <param name="mlKemKey">The ML‑KEM private key of the recipient.</param>
        /// <param name="wrapped">The bytes that were produced by a <b>Wrap</b> call.</param>
        /// <param name="keySizeInBytes">The length of the originally wrapped key (typically 32 bytes for an AES‑256 key).</param>
        /// <returns>The raw key material that was wrapped.</returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException">
        ///   Thrown when the buffer is malformed, is too short for the stored field lengths,
        ///   or when an integrity/authentication check fails.</exception>
        public static byte[] UnwrapKey(byte[] rsaPrivateKey, Crypto.KemKeyBase mlKemKey, byte[] wrapped, int keySizeInBytes = KeySize)
        {
            EnsureSupported();

            if (wrapped == null || wrapped.Length < 2)
                throw new CryptographicException(bc.Messages.aJ());

            var offset = 0;
            // BitConverter uses machine byte order, so the length prefix is read back correctly
            // only on a machine with the same endianness as the writer.
            var algLen = BitConverter.ToUInt16(wrapped, offset);

            offset += 2;

            // Layout written by WrapKeyCore: 2-byte RSA length, RSA-OAEP block, fixed 1568-byte
            // ML-KEM-1024 ciphertext, 12-byte nonce, key ciphertext, 16-byte tag. For a 3072-bit
            // RSA key and 32-byte key: 2 + 384 + 1568 + 12 + 32 + 16 = 2014 bytes. Only a buffer
            // shorter than this is rejected; trailing bytes past the tag are not read.
            var expectedTotal = 2 + algLen + MlKemCiphertextLength + 12 + keySizeInBytes + 16;

            if (wrapped.Length < expectedTotal)
                throw new CryptographicException(bc.Messages.aj());

            var wrappedInfo = ReadBytes(wrapped, ref offset, algLen);
            var ct = ReadBytes(wrapped, ref offset, MlKemCiphertextLength);
            var nonce = ReadBytes(wrapped, ref offset, 12);
            // keySizeInBytes must equal the length of the key that was wrapped, since nothing in
            // the blob records it; the default matches the 32-byte AES key from GenerateAesKey.
            var ciphertext = ReadBytes(wrapped, ref offset, keySizeInBytes);
            var tag = ReadBytes(wrapped, ref offset, 16);

            using var rsa = RSA.Create();
            rsa.ImportRSAPrivateKey(rsaPrivateKey, out _);

            // Throws if this RSA key is not the one the blob was wrapped for, before any ML-KEM
            // work.
            var info = rsa.Decrypt(wrappedInfo, RSAEncryptionPadding.OaepSHA256);

            var sharedSecret = Decapsulate(mlKemKey, ct);
            var kek = DeriveKek(info, sharedSecret);
            var plaintext = new byte[keySizeInBytes];

            using var aesGcm = new AesGcm(kek, 16);

            // AesGcm.Decrypt throws CryptographicException on a tag mismatch, so a wrong key pair
            // or altered blob never returns plaintext.
            aesGcm.Decrypt(nonce, ciphertext, tag, plaintext);

            return plaintext;
        }

        private static void WriteBytes(byte[] destination, ref int offset, byte[] source)
        {
            Buffer.BlockCopy(source, 0, destination, offset, source.Length);
            offset += source.Length;
        }
        private static byte[] ReadBytes(byte[] source, ref int offset, int count)
        {
            var buffer = new byte[count];
            Buffer.BlockCopy(source, offset, buffer, 0, count);
            offset += count;
            return buffer;
        }

        // --- Block 4: ML-KEM private key export ---

        /// <summary>
        /// Exports an ML-KEM private key in PKCS#8 PEM format with AES-256-CBC encryption,
        /// followed by its public key in PEM format.
        /// </summary>
        /// <param name="keyPair">ML-KEM key pair.</param>
        /// <param name="password">Password used to encrypt the private key.</param>
        public static string ExportEncryptedKemKey(Crypto.KemKeyBase keyPair, string password)
        {
            return ExportEncryptedPrivateKeyWithPublicPem(keyPair, password);
        }

        // --- Block 5: ML-KEM private key import ---
        /// <summary>
        /// Imports an ML-KEM private key from PEM format. Supports encrypted PKCS#8 private keys.
        /// </summary>
        /// <param name="pem">ML-KEM private key in PEM format.</param>
        /// <param name="password">Password used to decrypt the private key.</param>
        public static Crypto.KemKeyBase ImportKemKey(string pem, string password = null)
        {
            EnsureSupported();
            return ImportPrivateKemKey(pem, password);
        }

        // --- Block 6: PEM label detection ---

        /// <summary>
        /// Classifies an ML-KEM key PEM by its label.
        /// </summary>
        /// <remarks>
        /// Returns true for the label of an encrypted PKCS#8 key, false for the other supported label,
        /// and throws a <see cref="FormatException"/> for any other label.
        /// </remarks>
        public static bool IsPublicKeyPem(string pem)
        {
            // Despite the name, true means the encrypted PKCS#8 label and false the other accepted
            // label.
            return (SplitPemLabelAndData(pem).label switch
            {
                var pkcs8 when pkcs8 == bc.Messages.aD() => true,
                var raw when raw == bc.Messages.aK() => false,
                _ => throw new FormatException($"{bc.Messages.ak()}{SplitPemLabelAndData(pem).label}{bc.Messages.aL()}"),
            });
        }

        // --- Block 7: Private key export ---

        /// <summary>
        /// Re-exports an unencrypted ML-KEM private key as an encrypted PKCS#8 PEM followed by its public key.
        /// </summary>
        /// <param name="pem">ML-KEM private key in unencrypted PEM format.</param>
        /// <param name="password">Password used to encrypt the private key.</param>
        public static string ExportKemBundleUnencrypted(string pem, string password)
        {
            return ExportKemBundle(pem, null, password);
        }

        public static string ExportKemBundle(string pem, string oldPassword, string newPassword)
        {
            using var mlKem = ImportKemKey(pem, oldPassword);

            return ExportEncryptedKemKey(mlKem, newPassword);
        }

        // --- Block 8: RSA key/Certificate ---

        /// <summary>
        /// Generates a 3072-bit RSA key pair.
        /// </summary>
        public static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair GenerateRsaKeyPair()
        {
            const int RSAKeyLength = 3072;

            var secureRandom = new SecureRandomSource();
            var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();

            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(secureRandom.CreateRandom(), RSAKeyLength));

            return generator.GenerateKeyPair();
        }
        /// <summary>
        /// Exports an RSA private key to PEM format with a password.
        /// </summary>
        /// <param name="key">RSA private key to export.</param>
        /// <param name="password">Password used to encrypt the private key.</param>
        public static string ExportEncryptedPrivateKeyPem(Org.BouncyCastle.Crypto.AsymmetricKeyParameter key, string password)
        {
            using var sw = new System.IO.StringWriter();
            var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(sw);

            pemWriter.WriteObject(key, bc.Messages.al(), [.. password], new Org.BouncyCastle.Security.SecureRandom());

            return sw.ToString();
        }
        /// <summary>
        /// Exports an RSA key to PEM format without password protection.
        /// </summary>
        /// <param name="key">RSA key to export.</param>
        public static string ExportRsaPublicKeyPem(Org.BouncyCastle.Crypto.AsymmetricKeyParameter key)
        {
            using var sw = new System.IO.StringWriter();
            var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(sw);

            pemWriter.WriteObject(key);
            pemWriter.Writer.Flush();

            return sw.ToString();
        }

        /// <summary> 
        /// Imports an RSA public key from PEM format.
        /// </summary>
        /// <param name="pem">RSA public key in PEM format.</param>
        public static Org.BouncyCastle.Crypto.AsymmetricKeyParameter ParsePublicKeyPem(string pem)
        {
            using var sr = new System.IO.StringReader(pem);
            var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(sr);

            Org.BouncyCastle.Utilities.IO.Pem.PemObject pemObject;
            string pemContent = null;

            // Only the first PEM block with the matching type is used; if none matches, null
            // reaches ParseRsaPublicKeyPem.
            while ((pemObject = pemReader.ReadPemObject()) != null)
            {
                if (pemObject.Type == bc.Messages.aM())
                {
                    using var sw = new System.IO.StringWriter();
                    var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(sw);

                    pemWriter.WriteObject(pemObject);
                    pemContent = sw.ToString();

                    break;
                }
            }

            return ParseRsaPublicKeyPem(pemContent);
        }
        /// <summary>
        /// Determines whether an RSA private key is encrypted.
        /// </summary>
        /// <remarks>
        /// Encrypted PEM files include explicit encryption metadata in the headers.
        /// Unencrypted files do not include encryption metadata; the key material is stored as raw Base64 DER.
        /// </remarks>
        public static bool IsInvalidPem(string pem)
        {
            using var sr = new System.IO.StringReader(pem);
            var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(sr);

            try
            {
                // Any IOException while reading is counted as encrypted, so a malformed PEM also
                // returns true.
                _ = pemReader.ReadObject();
            }
            catch (IOException)
            {
                // Treat as encrypted if parsing fails due to encryption
                return true;
            }

            // If parsed successfully, it is unencrypted
            return false;
        }

        /// <summary>
        /// Exports an RSA private key with associated public key to PEM format using a password.
        /// </summary>
        /// <param name="key">RSA private key in PEM format.</param>
        /// <param name="password">Password used to encrypt the private key.</param>
        public static string ExportKeyPairPemUnencrypted(string key, string password)
        {
            return ExportKeyPairPem(key, null, password);
        }
        /// <summary>
        /// Exports an RSA private key with associated public key to PEM format with a password.
        /// </summary>
        /// <param name="key">RSA private key in PEM format.</param>
        /// <param name="oldPassword">Password used to decrypt the private key.</param>
        /// <param name="newPassword">Password used to encrypt the private key.</param>
        public static string ExportKeyPairPem(string key, string oldPassword, string newPassword)
        {
            var keys = ReadKeyPairPem(key, oldPassword);

            // Output is the encrypted private key PEM immediately followed by the public key PEM.
            return ExportEncryptedPrivateKeyPem(keys.Private, newPassword) + ExportRsaPublicKeyPem(keys.Public);
        }

        // --- Block 9: DER and PEM encoding ---
        /// <summary>
        /// Exports an RSA public key to DER format.
        /// </summary>
        /// <param name="key">RSA public key to export.</param>
        public static byte[] GetSubjectPublicKeyInfoDer(Org.BouncyCastle.Crypto.AsymmetricKeyParameter key)
        {
            var publicKeyInfo = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key);

            // Returns the inner key encoding, not the full SubjectPublicKeyInfo, since only the
            // parsed public key is encoded.
            return Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(publicKeyInfo.GetDerEncoded()).ParsePublicKey().GetEncoded();
        }
        /// <summary>
        /// Exports an RSA public key to PEM format.
        /// </summary>
        /// <param name="key">DER-encoded RSA public key to export.</param>
        public static string EncodePem(byte[] key)
        {
            var pemObject = new Org.BouncyCastle.Utilities.IO.Pem.PemObject(bc.Messages.am(), key);

            using var sw = new System.IO.StringWriter();
            var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(sw);

            pemWriter.WriteObject(pemObject);
            pemWriter.Writer.Flush();

            return sw.ToString();
        }
        /// <summary>
        /// Exports an RSA private key to DER format.
        /// </summary>
        /// <param name="key">RSA private key to export.</param>
        public static byte[] GetPrivateKeyInfoDer(Org.BouncyCastle.Crypto.AsymmetricKeyParameter key)
        {
            var privateKeyInfo = Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key);

            // Likewise returns the inner private key structure, not the PKCS#8 wrapper.
            return Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo.GetInstance(privateKeyInfo.GetDerEncoded()).ParsePrivateKey().GetEncoded();
        }
        /// <summary>
        /// Exports an RSA private key to PEM format.
        /// </summary>
        /// <param name="key">DER-encoded RSA private key to export.</param>
        public static string EncodePemPrivateKey(byte[] key)
        {
            var pemObject = new Org.BouncyCastle.Utilities.IO.Pem.PemObject(bc.Messages.aN(), key);

            using var sw = new System.IO.StringWriter();
            var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(sw);

            pemWriter.WriteObject(pemObject);
            pemWriter.Writer.Flush();
            
            return sw.ToString();
        }
        /// <summary>
        /// Retrieves an RSA public key from a certificate.
        /// </summary>
        /// <param name="certificate">The certificate to extract the key from.</param>
        public static Org.BouncyCastle.Crypto.AsymmetricKeyParameter ParseCertificatePublicKey(string certificate)
        {
            using var sr = new System.IO.StringReader(certificate);
            var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(sr);

            var result = (Org.BouncyCastle.X509.X509Certificate)pemReader.ReadObject();

            return result.GetPublicKey();
        }
        /// <summary>
        /// Validates a certificate's signature using a given public key.
        /// </summary>
        /// <param name="cert">The certificate to validate.</param>
        /// <param name="publicKey">The public key to verify the signature.</param>
        public static bool VerifyCertificateSignature(Org.BouncyCastle.X509.X509Certificate cert, Org.BouncyCastle.Crypto.ICipherParameters publicKey)
        {
            // Throws if the certificate is expired or not yet valid at the current UTC time,
            // before the signature is checked.
            cert.CheckValidity(DateTime.UtcNow);

            var tbsCertificate = cert.GetTbsCertificate();
            var signature = cert.GetSignature();

            var signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner(cert.SigAlgName);
            signer.Init(false, publicKey);
            signer.BlockUpdate(tbsCertificate, 0, tbsCertificate.Length);

            return signer.VerifySignature(signature);
        }
        static HybridKeyWrapper()
        {
            HkdfInfo = "HybridKeyWrapper-RSA-MLKEM-AES256"u8.ToArray();

            KemAlgorithm = MLKemAlgorithm.MLKem1024;
            // Encrypted ML-KEM private keys use AES-256-CBC with SHA-256 and 100000 iterations.
            KeyPbeParameters = new(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 100000);

            Console.WriteLine($"{bc.Messages.an()}{bc.Messages.aO()}{MLKem.IsSupported}{bc.Messages.ao()}{RuntimeInformation.FrameworkDescription}{bc.Messages.aP()}{bc.Messages.ap()}{RuntimeInformation.OSDescription}");
        }

        private static MlKemKey AsMlKemKey(Crypto.KemKeyBase key)
        {
            return (MlKemKey)key;
        }

        private sealed class MlKemKey : Crypto.KemKeyBase, IDisposable
        {
            internal readonly System.Security.Cryptography.MLKem Kem;

            internal MlKemKey(System.Security.Cryptography.MLKem kem)
            {
                Kem = kem;
            }

            /// <summary>
            /// Owns the MLKem instance; callers that import or generate keys must dispose them, as
            /// WrapKey and ExportKemBundle do.
            /// </summary>
            public void Dispose()
            {
                Kem.Dispose();
            }
        }
    }
}
