/*
 * Treats a key as missing when its RSA key-pair conversion yields null.
 */
namespace App.Providers;

public static class NullCheck
{
    public static bool IsMissing(EncryptionKey key)
    {
        return App.Configuration.KeyPairExtensions.ToRsaKeyPair(key) is null;
    }
}
