/*
 * Holds two RSA key pairs in separate slots and exposes them through IKeyHolder, leaving PEM
 * parsing, generation and encoding to HybridKeyWrapper. Every method picks a slot by RsaKeyType
 * through GetKeyPair or SetRsaKeyPair, which treat Alternate as the secondary slot and any other
 * value as the primary one. Several IKeyHolder members map onto methods with other names: Exists
 * checks PEM validity, Save imports a pair, Sign calls ProcessPemPair, Import generates a new
 * pair, and ExportFingerprint returns private and public PEM text.
 */
using Crypto;
using Attestation;
using LanroRen.Core;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;

namespace Envelope
{
    public class RsaKeyPairSet : IKeyHolder
    {

        private AsymmetricCipherKeyPair diskKeyPair = null;
        private AsymmetricCipherKeyPair vendorKeyPair = null;

        public AsymmetricCipherKeyPair PrimaryKeyPair
        {
            // Primary is the vendor pair and Secondary is the disk pair; Standard maps to the
            // vendor pair and Alternate to the disk pair.
            get { return this.vendorKeyPair; }
            private set { this.vendorKeyPair = value; }
        }

        public AsymmetricCipherKeyPair SecondaryKeyPair
        {
            get { return this.diskKeyPair; }
            private set { this.diskKeyPair = value; }
        }

        /// <summary>
        /// The result is null when the chosen slot is empty, and the export methods then throw when
        /// they dereference it.
        /// </summary>
        public AsymmetricCipherKeyPair GetKeyPair(RsaKeyType rsaType = RsaKeyType.Standard)
        {
            if (rsaType == RsaKeyType.Alternate)
            {
                return this.SecondaryKeyPair;
            }
            else
            {
                return this.PrimaryKeyPair;
            }
        }

        private void SetRsaKeyPair(RsaKeyType rsaType, AsymmetricCipherKeyPair value)
        {
            if (rsaType == RsaKeyType.Alternate)
            {
                this.SecondaryKeyPair = value;
            }
            else
            {
                this.PrimaryKeyPair = value;
            }
        }

        public bool IsPemValid(string publicKey)
        {
            return !HybridKeyWrapper.IsInvalidPem(publicKey);
        }

        public string ExportPrivatePem(RsaKeyType rsaType = RsaKeyType.Standard)
        {
            var keyPair = this.GetKeyPair(rsaType);
            using (var outputStringWriter = new System.IO.StringWriter())
            {
                var pemWriter = new PemWriter(outputStringWriter);
                // The private key and then the public key are written into one text, so the result
                // holds two PEM blocks.
                pemWriter.WriteObject(keyPair.Private);
                pemWriter.WriteObject(keyPair.Public);
                return outputStringWriter.ToString();
            }
        }

        public virtual string ExportPublicKey(RsaKeyType rsaType = RsaKeyType.Standard)
        {
            return HybridKeyWrapper.EncodePem(HybridKeyWrapper.GetSubjectPublicKeyInfoDer(this.GetKeyPair(rsaType).Public));
        }

        public virtual string ExportPrivateKey(RsaKeyType rsaType = RsaKeyType.Standard)
        {
            return HybridKeyWrapper.EncodePemPrivateKey(HybridKeyWrapper.GetPrivateKeyInfoDer(this.GetKeyPair(rsaType).Private));
        }

        public void ImportKeyPair(string privateKey, string passphrase = null, RsaKeyType rsaType = RsaKeyType.Standard)
        {
            // A null, empty or whitespace key empties the slot instead of being parsed.
            if (string.IsNullOrWhiteSpace(privateKey))
            {
                this.SetRsaKeyPair(rsaType, null);
            }
            else
            {
                this.SetRsaKeyPair(rsaType, HybridKeyWrapper.ReadKeyPairPem(privateKey, passphrase));
            }
        }

        public void ImportKeyPem(string keypair)
        {
            // Always fills the Standard slot and replaces whatever pair was stored there.
            this.SetRsaKeyPair(RsaKeyType.Standard, HybridKeyWrapper.ParseKeyPair(keypair));
        }

        public string ExportProtectedPem(string passphrase, RsaKeyType rsaType = RsaKeyType.Standard)
        {
            // Generates a fresh pair and overwrites the slot before exporting, so any earlier pair
            // in that slot is lost. The result is the encrypted private PEM followed by the public
            // PEM.
            this.SetRsaKeyPair(rsaType, HybridKeyWrapper.GenerateRsaKeyPair());
            var keyPair = this.GetKeyPair(rsaType);
            return HybridKeyWrapper.ExportEncryptedPrivateKeyPem(keyPair.Private, passphrase)
                + HybridKeyWrapper.ExportRsaPublicKeyPem(keyPair.Public);
        }

        public string ProcessPemPair(string privateKeyString, string passphrase)
        {
            return HybridKeyWrapper.ExportKeyPairPemUnencrypted(privateKeyString, passphrase);
        }

        public void ClearKeys()
        {
            this.SetRsaKeyPair(RsaKeyType.Standard, null);
            this.SetRsaKeyPair(RsaKeyType.Alternate, null);
        }

        /// <summary>
        /// The interface's single KeyPair is the primary pair. EnvelopeDecryptor checks it before
        /// adding the Standard public key as a recipient.
        /// </summary>
        AsymmetricCipherKeyPair IKeyHolder.KeyPair => PrimaryKeyPair;

        string IKeyHolder.ExportPublic(RsaKeyType rsaType) => ExportPublicKey(rsaType);

        string IKeyHolder.ExportPrivate(RsaKeyType rsaType) => ExportPrivateKey(rsaType);

        bool IKeyHolder.Exists(string name) => IsPemValid(name);

        string IKeyHolder.Sign(string name, string data) => ProcessPemPair(name, data);

        void IKeyHolder.Clear() => ClearKeys();

        void IKeyHolder.Save(string name, string value, RsaKeyType rsaType) => ImportKeyPair(name, value, rsaType);

        string IKeyHolder.Import(string data, RsaKeyType rsaType) => ExportProtectedPem(data, rsaType);

        string IKeyHolder.ExportFingerprint(RsaKeyType rsaType) => ExportPrivatePem(rsaType);
    }
}
