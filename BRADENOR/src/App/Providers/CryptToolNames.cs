using LanroRen.Core;

namespace App.Providers;

/// <summary>
/// The main window's view model unlocks and makes the account's keys through a "crypt tool" it
/// reaches as PostQuantumAgility, by names of its own. That tool is the program's key store (the
/// recipient of the key ring, Envelope's RsaKeyStore: the RSA pairs and the ML-KEM pair); each name
/// below hands on to the store member that does it.
/// </summary>
public static class CryptToolNames
{
    extension(ICryptToolProvider tools)
    {
        public Support.RsaKeyStore PostQuantumAgility => (Support.RsaKeyStore)tools.GetRecipient();
    }

    /// <summary>Makes a new pair of the type and returns it encrypted with the password.</summary>
    public static string RsaSingletonRecoveryGeneratorFromPassword(this Support.RsaKeyStore store, string password, RsaKeyType keyType)
        => store.ExportProtectedPem(password, keyType);

    /// <summary>Loads the pair the password decrypts; a wrong password throws.</summary>
    public static void RsaSingletonRecoveryGeneratorFromPassword(this Support.RsaKeyStore store, string keyPair, string password, RsaKeyType keyType)
        => store.ImportKeyPair(keyPair, password, keyType);

    public static string ExportPublicForBackup(this Support.RsaKeyStore store, RsaKeyType keyType) => store.ExportPublicKey(keyType);

    public static Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair GetRsaKeyPair(this Support.RsaKeyStore store, RsaKeyType keyType) => store.GetKeyPair(keyType);

    public static bool IsMlKemSupported(this Support.RsaKeyStore store) => store.IsAvailable();

    public static void MlKemSingletonGenerator(this Support.RsaKeyStore store) => store.GenerateKey();

    public static bool HasMlKemKeyPair(this Support.RsaKeyStore store) => store.HasKeyPair();

    /// <summary>The ML-KEM pair, encrypted with the password, as the profile keeps it.</summary>
    public static string ExportKemForBackup(this Support.RsaKeyStore store, string password) => store.DeriveToken(store.ExportPrivateKey(), password);

    /// <summary>The ML-KEM public key, as the server backup takes it.</summary>
    public static string ExportKemForBackup(this Support.RsaKeyStore store) => store.ExportPublicKey();

    public static void MlKemSingletonFromPassword(this Support.RsaKeyStore store, string kemKeyPair, string password) => store.ImportPem(kemKeyPair, password);

    /// <summary>Forgets the unlocked keys, as locking the account does.</summary>
    public static void Reset(this Support.RsaKeyStore store) => store.ClearKeys();
}
