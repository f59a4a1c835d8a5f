using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Crypto;

namespace Support;

/// <summary>
/// Holds at most one KeyMaterial at a time. Replacing it or calling Dispose disposes the previous
/// one first.
/// </summary>
public class RsaKeyStore : KeyHolderBase, IKeyContainer, IKeyCipher, IDisposable {
        public bool IsAvailable() {
                return RsaHelper.IsSupported();
        }

        /// <summary>
        /// Each part is added only when its own source is present, so the result has zero, one or
        /// two PEM strings.
        /// </summary>
        public string[] ExportParts() {
                var parts = new List<string>();
                if (GetKeyPair() is not null) {
                        parts.Add(GetPem(LanroRen.Core.RsaKeyType.Public));
                }

                if (HasKeyPair()) {
                        parts.Add(ExportPublicKey());
                }

                return parts.ToArray();
        }

        /// <summary>
        /// Throws InvalidOperationException when no key material is loaded. ExportPrivateKey,
        /// ExportCombined and SignText behave the same way.
        /// </summary>
        public string ExportPublicKey() {
                return RsaHelper.ExportPublicPem(RequireKeyMaterial());
        }

        public string ExportPrivateKey() {
                return RsaHelper.ExportPrivatePem(RequireKeyMaterial());
        }

        public string ExportCombined() {
                return ExportPrivateKey() + Messages.PemSeparator() + ExportPublicKey();
        }

        public bool HasKeyPair() {
                return keyMaterial is not null;
        }

        /// <summary>
        /// Returns null without a key pair. The public key PEM is set only when key material is
        /// also loaded.
        /// </summary>
        public PemDocument CreatePublicDocument() {
                if (GetKeyPair() is null) {
                        return null;
                }

                var document = new PemDocument();
                document.SetPem(GetPem(LanroRen.Core.RsaKeyType.Public));
                if (keyMaterial is not null) {
                        document.SetPublicKey(RsaHelper.ExportPublicPem(keyMaterial));
                }

                return document;
        }

        /// <summary>
        /// Returns null unless both the key pair and the key material are present.
        /// </summary>
        public PrivateKeyDocument CreatePrivateDocument() {
                if (GetKeyPair() is null || keyMaterial is null) {
                        return null;
                }

                var document = new PrivateKeyDocument();
                document.SetKey(GetKey(LanroRen.Core.RsaKeyType.Public));
                document.SetPrivateKey(RsaHelper.ExportPrivatePem(keyMaterial));
                return document;
        }

        public void GenerateKey() {
                SetKeyMaterial(RsaHelper.GenerateKeyMaterial());
        }

        /// <summary>
        /// Key material is rebuilt from the private document's PEM alone, imported with no
        /// password.
        /// </summary>
        public void ImportDocuments(PemDocument publicDocument, PrivateKeyDocument privateDocument) {
                SetKeyMaterial(RsaHelper.ImportPem(privateDocument.GetPrivateKey(), null));
        }

        public void ImportPem(string pem, string password = null) {
                SetKeyMaterial(RsaHelper.ImportPem(pem, password));
        }

        public bool VerifyPem(string pem) {
                return RsaHelper.IsValidPem(pem);
        }

        public string DeriveToken(string first, string second) {
                return RsaHelper.DeriveToken(first, second);
        }

        /// <summary>
        /// Returns null when either key source is missing or when decryption throws
        /// CryptographicException. Callers must test for null; there is no exception to catch.
        /// </summary>
        public byte[] Decrypt(byte[] data, int length = 32) {
                if (keyMaterial is null || GetKeyPair() is null) {
                        return null;
                }

                try {
                        return RsaHelper.Decrypt(RsaHelper.FromPrivateKey(GetKeyPair().Private), keyMaterial, data, length);
                } catch (System.Security.Cryptography.CryptographicException ) {
                        return null;
                }
        }

        public string SignText(string text) {
                return RsaHelper.SignText(RequireKeyMaterial(), text);
        }

        private KeyMaterial RequireKeyMaterial() {
                return keyMaterial ?? throw new InvalidOperationException(Messages.NoKeyMaterial());
        }

        /// <summary>
        /// Disposing before assigning releases the replaced key. The null-conditional call also
        /// makes the first assignment work.
        /// </summary>
        private void SetKeyMaterial(KeyMaterial material) {
                ((IDisposable)keyMaterial)?.Dispose();
                keyMaterial = material;
        }

        /// <summary>
        /// The field is set to null after disposal, so calling Dispose again does nothing.
        /// </summary>
        public void Dispose() {
                ((IDisposable)keyMaterial)?.Dispose();
                keyMaterial = null;
        }

        private KeyMaterial keyMaterial;
}
