using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Tests.Envelope;

/// <summary>Two RSA key pairs shared by the envelope tests (2048 bits, to keep the tests quick).</summary>
internal static class TestKeys
{
    /// <summary>
    /// Lazy, so each 2048-bit pair is generated at most once per run and only when first used. Mine
    /// and Other are separate pairs.
    /// </summary>
    private static readonly Lazy<AsymmetricCipherKeyPair> first = new(Generate);
    private static readonly Lazy<AsymmetricCipherKeyPair> second = new(Generate);

    public static AsymmetricCipherKeyPair Mine => first.Value;
    public static AsymmetricCipherKeyPair Other => second.Value;

    private static AsymmetricCipherKeyPair Generate()
    {
        var generator = new RsaKeyPairGenerator();
        generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
        return generator.GenerateKeyPair();
    }

    /// <summary>
    /// Without a password the key is written as plain PEM. With one it is encrypted with
    /// AES-256-CBC under that password and a random IV.
    /// </summary>
    public static string Pem(object key, string password = null)
    {
        using var writer = new StringWriter();
        var pem = new PemWriter(writer);
        if (password == null)
            pem.WriteObject(key);
        else
            pem.WriteObject(key, "AES-256-CBC", password.ToCharArray(), new SecureRandom());
        // Flushes buffered PEM text so ToString returns all of it.
        pem.Writer.Flush();
        return writer.ToString();
    }
}
