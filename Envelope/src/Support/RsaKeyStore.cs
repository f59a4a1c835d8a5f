/*
 * Combines an RSA key pair from the RsaKeyPairSet base with separate KEM key material and exposes
 * both through IRecipient. ExportParts, the document builders and Decrypt use the base key pair
 * alongside the KEM material. GenerateKey and the import methods replace only the KEM material,
 * disposing the old one first. Exports and SignText throw InvalidOperationException when no
 * material is loaded; Decrypt and CreatePrivateDocument return null instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Attestation;
using bc;
using Crypto;
using Envelope;

namespace Support;

public class RsaKeyStore : RsaKeyPairSet, IRecipient, IDisposable {
        public bool IsAvailable() {
                return HybridKeyWrapper.IsSupported;
        }

        public string[] ExportParts() {
                // Returns zero, one or two PEM strings: the base pair's standard public key when
                // present, then the KEM public key when loaded.
                var parts = new List<string>();
                if (GetKeyPair() is not null) {
                        parts.Add(ExportPublicKey(LanroRen.Core.RsaKeyType.Standard));
                }

                if (HasKeyPair()) {
                        parts.Add(ExportPublicKey());
                }

                return parts.ToArray();
        }

        public string ExportPublicKey() {
                return HybridKeyWrapper.ExportPublicKeyPem(RequireKeyMaterial());
        }

        public string ExportPrivateKey() {
                return HybridKeyWrapper.ExportPrivateKeyPem(RequireKeyMaterial());
        }

        public string ExportCombined() {
                return ExportPrivateKey() + Messages.PemSeparator() + ExportPublicKey();
        }

        public bool HasKeyPair() {
                return keyMaterial is not null;
        }

        public PairItem CreatePublicDocument() {
                if (GetKeyPair() is null) {
                        return null;
                }

                var document = new PairItem();
                document.SetKey(ExportPublicKey(LanroRen.Core.RsaKeyType.Standard));
                // Without KEM material, the document carries only the base public key and its
                // value stays unset.
                if (keyMaterial is not null) {
                        document.SetValue(HybridKeyWrapper.ExportPublicKeyPem(keyMaterial));
                }

                return document;
        }

        public Caption CreatePrivateDocument() {
                // Both keys are required; if either is missing the result is null.
                if (GetKeyPair() is null || keyMaterial is null) {
                        return null;
                }

                var document = new Caption();
                document.SetTitle(ExportPrivateKey(LanroRen.Core.RsaKeyType.Standard));
                document.SetSubtitle(HybridKeyWrapper.ExportPrivateKeyPem(keyMaterial));
                return document;
        }

        public void GenerateKey() {
                SetKeyMaterial(HybridKeyWrapper.CreateKemKey());
        }

        public void ImportDocuments(PairItem publicDocument, Caption privateDocument) {
                // The KEM key is rebuilt from the private document's subtitle, the field
                // CreatePrivateDocument fills, with no password.
                SetKeyMaterial(HybridKeyWrapper.ImportKemKey(privateDocument.GetSubtitle(), null));
        }

        public void ImportPem(string pem, string password = null) {
                SetKeyMaterial(HybridKeyWrapper.ImportKemKey(pem, password));
        }

        public bool VerifyPem(string pem) {
                return HybridKeyWrapper.IsPublicKeyPem(pem);
        }

        public string DeriveToken(string first, string second) {
                return HybridKeyWrapper.ExportKemBundleUnencrypted(first, second);
        }

        public byte[] Decrypt(byte[] data, int length = 32) {
                // Returns null both when a key is missing and when unwrapping raises
                // CryptographicException, so the result alone cannot tell the two apart.
                if (keyMaterial is null || GetKeyPair() is null) {
                        return null;
                }

                try {
                        // The base private key goes in as DER-encoded private key info together
                        // with the KEM material; length, 32 by default, is passed on unchanged.
                        return HybridKeyWrapper.UnwrapKey(HybridKeyWrapper.GetPrivateKeyInfoDer(GetKeyPair().Private), keyMaterial, data, length);
                } catch (System.Security.Cryptography.CryptographicException ) {
                        return null;
                }
        }

        public string SignText(string text) {
                return HybridKeyWrapper.ExportEncryptedKemKey(RequireKeyMaterial(), text);
        }

        private KemKeyBase RequireKeyMaterial() {
                return keyMaterial ?? throw new InvalidOperationException(Messages.NoKeyMaterial());
        }

        /// <summary>
        /// The argument is built before this runs, so a failed import throws first and leaves the
        /// old material in place; otherwise the old material is disposed before being replaced.
        /// </summary>
        private void SetKeyMaterial(KemKeyBase material) {
                ((IDisposable)keyMaterial)?.Dispose();
                keyMaterial = material;
        }

        /// <summary>
        /// Only the KEM material is released; afterwards exports and SignText throw
        /// InvalidOperationException, and a second Dispose does nothing more.
        /// </summary>
        public void Dispose() {
                ((IDisposable)keyMaterial)?.Dispose();
                keyMaterial = null;
        }

        /// <summary>
        /// Each IRecipient member forwards to the public method it names; for example, Email
        /// returns the KEM public key PEM and IsRevoked reports whether KEM material is loaded.
        /// </summary>
        string[] IRecipient.GetAliases() => ExportParts();

        PairItem IRecipient.GetPublicKey() => CreatePublicDocument();

        Caption IRecipient.GetGrant() => CreatePrivateDocument();

        bool IRecipient.IsActive => IsAvailable();

        string IRecipient.Email => ExportPublicKey();

        string IRecipient.Label => ExportPrivateKey();

        string IRecipient.Fingerprint => ExportCombined();

        bool IRecipient.IsRevoked => HasKeyPair();

        void IRecipient.Revoke() => GenerateKey();

        void IRecipient.Grant(PairItem item, Caption caption) => ImportDocuments(item, caption);

        void IRecipient.SetLabel(string label, string value) => ImportPem(label, value);

        bool IRecipient.HasLabel(string label) => VerifyPem(label);

        string IRecipient.Resolve(string name, string fallback) => DeriveToken(name, fallback);

        string IRecipient.Resolve(string name) => SignText(name);

        byte[] IRecipient.DeriveKey(byte[] salt, int length) => Decrypt(salt, length);

        /// <summary>
        /// Null until GenerateKey or an import succeeds, and null again after Dispose.
        /// </summary>
        private KemKeyBase keyMaterial;
}
