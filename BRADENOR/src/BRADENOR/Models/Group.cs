/*
 * Immutable group record holding a name, whether its key is published, and its public key both as
 * PEM text and as a parsed BouncyCastle key parameter. The constructor stores all four values as
 * given and does not check that the two key forms agree.
 */
using Avalonia.Media.Imaging;
using Org.BouncyCastle.Crypto;

namespace BRADENOR.Models
{
    public class Group
    {
        public Group(string name, bool keyPublished, string publicKeyPem, AsymmetricKeyParameter publicKey)
        {
            Name = name;
            KeyPublished = keyPublished;
            PublicKeyPem = publicKeyPem;
            PublicKey = publicKey;
        }

        public string Name { get; }
        public bool KeyPublished { get; }
        public string PublicKeyPem { get; }
        public AsymmetricKeyParameter PublicKey { get; }
    }
}
