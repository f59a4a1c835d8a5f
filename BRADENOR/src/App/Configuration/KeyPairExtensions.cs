/*
 * Picks the standard RSA key pair from certificate options, falling back to KeyPair when that
 * lookup returns null.
 */
using LanroRen.Core;
using Org.BouncyCastle.Crypto;

namespace App.Configuration
{
    public static class KeyPairExtensions
    {
        public static AsymmetricCipherKeyPair ToRsaKeyPair(this CertificateOptions options)
        {
            return options.GetKeyPair(RsaKeyType.Standard) ?? options.KeyPair;
        }
    }
}
