/*
 * Loads an encrypted key pair from a resource embedded in the running assembly when constructed,
 * then uses its private key to turn Base64 RSA-OAEP strings back into text on demand.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using App.Localization2;
using App.Providers;
using Org.BouncyCastle.Crypto;

namespace App.Drives;

public class ResourceDecryptor : DecryptorBase
{
    private readonly AsymmetricCipherKeyPair _keyPair;

    public ResourceDecryptor()
    {
        var assembly = Assembly.GetExecutingAssembly();
        string resourceName = StringTable.KeyResourceName();

        using (Stream stream = assembly.GetManifestResourceStream(resourceName))
        using (StreamReader reader = new StreamReader(stream))
        {
            string base64 = reader.ReadToEnd();
            // The resource text is Base64 of the PEM text, so it is decoded once more before the
            // PEM is read with the string-table password.
            base64 = Encoding.Default.GetString(Convert.FromBase64String(base64));
            _keyPair = BackupKeyEncryptor.ReadKeyPairPem(base64, StringTable.KeyPassword());
        }
    }

    public string DecryptString(string cipherText)
    {
        try
        {
            var textCrypted = Convert.FromBase64String(cipherText);
            return Encoding.Default.GetString(BackupKeyEncryptor.RsaOaepDecrypt(_keyPair.Private, textCrypted));
        }
        catch (Exception)
        {
            // Any failure, such as non-Base64 input or a failed decryption, returns the input
            // unchanged instead of throwing.
            return cipherText;
        }
    }
}
