/*
 * Declares the contracts of the crypto layer. A key ring hands out key material, a recipient, an
 * envelope cipher and a symmetric cipher. A hybrid cipher encrypts data or streams to a list of
 * PairItem public keys and returns a PairItem array through an out parameter when it decrypts.
 * Recipients are also RSA key stores, and further interfaces provide JWTs, tokens, codes and
 * randomness. None of these types has behaviour of its own; implementations must share these
 * signatures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanroRen.Core;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Crypto;

public interface IKeyMaterial
{
    byte[] GetKeyBytes();
}

public interface IKeyRing
{
    IKeyMaterial GetMaterial();

    IRecipient GetRecipient();

    IEnvelopeCipher GetEnvelopeCipher();

    ISymmetricCipher GetSymmetricCipher();
}

public interface IHybridCipher
{
    byte[] Encrypt(byte[] data, params PairItem[] publicKeyList);

    byte[] Encrypt(Stream input, params PairItem[] publicKeyList);

    byte[] Decrypt(Stream input, out PairItem[] publicKeys);

    byte[] Decrypt(byte[] data, out PairItem[] publicKeys);

    /// <summary>
    /// Marked Obsolete, so each call site gets an obsolete-member warning; it takes the same stream
    /// and key-list parameters as the Encrypt stream overload.
    /// </summary>
    [Obsolete]
    byte[] EncryptLegacy(Stream input, params PairItem[] publicKeyList);

    IEnumerable<PairItem> ListRecipients(IKeyStream keyStream);
}

public interface ISymmetricCipher
{
    byte[] Transform(byte[] data);

    void Wipe(byte[] data);

    bool Verify(byte[] data);

    byte[] Compute(byte[] data);
}

public interface IPayloadSerializer
{
    byte[] Serialize(Token token);
}

public interface ICodeGenerator
{
    string GenerateCode(int length);
}

/// <summary>
/// Because it inherits IRsaKeyStore, every recipient also offers key pairs, import, export,
/// fingerprints, signing and saving.
/// </summary>
public interface IRecipient : IRsaKeyStore
{
    string[] GetAliases();

    PairItem GetPublicKey();

    Caption GetGrant();

    bool IsActive { get; }

    string Email { get; }

    string Label { get; }

    string Fingerprint { get; }

    bool IsRevoked { get; }

    void Revoke();

    void Grant(PairItem item, Caption caption);

    void SetLabel(string label, string value = null);

    bool HasLabel(string label);

    string Resolve(string name, string fallback);

    string Resolve(string name);

    /// <summary>
    /// The caller supplies the salt; the output is 32 bytes unless another length is passed.
    /// </summary>
    byte[] DeriveKey(byte[] salt, int length = 32);
}

public interface IJwtIssuer
{
    string Issue(AsymmetricCipherKeyPair keyPair, string value1, string value2, string value3, string value4, string value5, string value6);
}

public interface IRandomSource
{
    SecureRandom Random { get; }
}

public interface ITokenIssuer
{
    string CreateToken(string subject, string audience, DateTimeOffset timestamp);
}

/// <summary>
/// IDisposable, so whoever obtains a key stream must dispose it once it has finished with Blocks,
/// Recipients and Envelopes.
/// </summary>
public interface IKeyStream : IDisposable
{
    IEnumerable<byte[]> Blocks { get; }

    IEnumerable<PairItem> Recipients { get; }

    IEnumerable<Token> Envelopes { get; }
}

public interface IRecipientResolver
{
    IEnumerable<IRecipient> ResolveRecipients(IEnumerable<PairItem> items);
}

public interface IRsaKeyStore
{
    AsymmetricCipherKeyPair KeyPair { get; }

    /// <summary>
    /// RsaKeyType chooses between the Standard and Alternate pair, and the export, save, import and
    /// fingerprint members default to Standard.
    /// </summary>
    AsymmetricCipherKeyPair GetKeyPair(RsaKeyType keyType);

    string ExportPublic(RsaKeyType keyType = RsaKeyType.Standard);

    string ExportPrivate(RsaKeyType keyType = RsaKeyType.Standard);

    bool Exists(string name);

    string Sign(string name, string data);

    void Clear();

    void Save(string name, string value = null, RsaKeyType keyType = RsaKeyType.Standard);

    string Import(string data, RsaKeyType keyType = RsaKeyType.Standard);

    string ExportFingerprint(RsaKeyType keyType = RsaKeyType.Standard);
}

public interface IEnvelopeCipher
{
    /// <summary>
    /// Takes the payload, a sequence of key blobs and PairItem entries, and returns the sealed
    /// bytes; Open takes sealed bytes and returns an EntryCollection.
    /// </summary>
    byte[] Seal(byte[] data, IEnumerable<byte[]> keys, PairItem[] items);

    EntryCollection Open(byte[] data);
}
