using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Attestation;
using Crypto;
using LanroRen.Core;
using Microsoft.Extensions.Logging.Abstractions;
using Org.BouncyCastle.Crypto;
using Support;
using Xunit;

namespace Tests.Envelope;

/// <summary>Key bundles, key stores and the RSA side of the content-key wrap.</summary>
public class KeyTests
{
    private static PairItem Recipient(AsymmetricCipherKeyPair pair)
    {
        var item = new PairItem();
        item.SetKey(HybridKeyWrapper.ExportRsaPublicKeyPem(pair.Public));
        return item;
    }

    private static RsaKeyStore Store(AsymmetricCipherKeyPair pair)
    {
        string json = "{\"privateKeyPem\":" + System.Text.Json.JsonSerializer.Serialize(TestKeys.Pem(pair.Private)) + "}";
        return global::Envelope.KeyBundleReader.ReadAllKeys(json)[0];
    }

    private sealed class FileKeys(string owner, byte[] key) : IPayloadSerializer
    {
        public byte[] Serialize(Token entry) => entry.GetCode() == owner ? key : null;
    }

    private sealed class Resolver(IRecipient found) : IRecipientResolver
    {
        public IEnumerable<IRecipient> ResolveRecipients(IEnumerable<PairItem> items) => [found];
    }

    [Fact]
    public void Bundle_keys_load_newest_first_and_skip_unreadable_ones()
    {
        string json = System.Text.Json.JsonSerializer.Serialize(new
        {
            privateKeyPem = TestKeys.Pem(TestKeys.Mine.Private),
            previousPrivateKeyPems = new[] { "not a key", TestKeys.Pem(TestKeys.Other.Private) },
        });

        List<RsaKeyStore> keys = global::Envelope.KeyBundleReader.ReadAllKeys(json);

        Assert.Equal(2, keys.Count);
        Assert.Equal(TestKeys.Mine.Public, ((IRsaKeyStore)keys[0]).KeyPair.Public);
        Assert.Equal(TestKeys.Other.Public, ((IRsaKeyStore)keys[1]).KeyPair.Public);
        Assert.False(((IRecipient)keys[0]).IsRevoked); // no KEM key loaded
        Assert.Null(((IRecipient)keys[0]).DeriveKey(new byte[10]));
        Assert.Empty(global::Envelope.KeyBundleReader.ReadAllKeys("{}"));
    }

    [Fact]
    public void Content_key_wrapped_for_recipients_unwraps_with_the_configured_key()
    {
        byte[] key = RandomNumberGenerator.GetBytes(32);
        List<byte[]> wrapped = HybridKeyWrapper.DecryptAllWrappedKeys([Recipient(TestKeys.Other), Recipient(TestKeys.Mine)], key);

        Assert.Equal(key, HybridKeyWrapper.TryUnwrapAny(Store(TestKeys.Mine), wrapped, null, null, null, null, true));
    }

    [Fact]
    public void Unwrap_falls_back_to_file_key_provider_and_resolved_keys_and_fails_closed()
    {
        byte[] key = RandomNumberGenerator.GetBytes(32);
        List<byte[]> wrapped = HybridKeyWrapper.DecryptAllWrappedKeys([Recipient(TestKeys.Mine)], key);
        RsaKeyStore stranger = Store(TestKeys.Other);

        Assert.Null(HybridKeyWrapper.TryUnwrapAny(stranger, wrapped, null, null, null, null, false));
        Assert.Throws<DecryptionException>(() => HybridKeyWrapper.TryUnwrapAny(stranger, wrapped, null, null, null, null, true));

        var provider = new FileKeys("me@example.org", key);
        Token[] entries = [new Token("other@example.org", "f1"), new Token("me@example.org", "f2")];
        Assert.Equal(key, HybridKeyWrapper.TryUnwrapAny(stranger, wrapped, null, null, provider, entries, true));

        Assert.Equal(key, HybridKeyWrapper.TryUnwrapAny(stranger, wrapped, [Recipient(TestKeys.Mine)], new Resolver(Store(TestKeys.Mine)), null, null, false));
    }

    [Fact]
    public void Key_pair_set_keeps_standard_and_alternate_slots_apart()
    {
        var set = new global::Envelope.RsaKeyPairSet();
        set.ImportKeyPair(TestKeys.Pem(TestKeys.Mine.Private, "pw"), "pw");
        set.ImportKeyPair(TestKeys.Pem(TestKeys.Other.Private), null, RsaKeyType.Alternate);

        Assert.Equal(TestKeys.Mine.Public, set.GetKeyPair(RsaKeyType.Standard).Public);
        Assert.Equal(TestKeys.Other.Public, set.GetKeyPair(RsaKeyType.Alternate).Public);

        var copy = new global::Envelope.RsaKeyPairSet();
        copy.ImportKeyPair(set.ExportPrivatePem(RsaKeyType.Alternate));
        Assert.Equal(TestKeys.Other.Public, copy.PrimaryKeyPair.Public);

        Assert.ThrowsAny<Exception>(() => set.ImportKeyPair(TestKeys.Pem(TestKeys.Mine.Private, "pw"), "wrong"));
        ((IRsaKeyStore)set).Clear();
        Assert.Null(set.GetKeyPair(RsaKeyType.Standard));
        Assert.Null(set.GetKeyPair(RsaKeyType.Alternate));
    }

    [Fact]
    public void Aes_gcm_bridge_round_trips_and_rejects_wrong_key_or_data()
    {
        var cipher = new global::Envelope.AesGcmCipher(NullLogger<global::Envelope.AesGcmCipher>.Instance);
        byte[] key = RandomNumberGenerator.GetBytes(32);
        byte[] aad = [1, 2, 3];
        byte[] sealedData = cipher.Encrypt(key, [9, 8, 7], aad);

        Assert.Equal(new byte[] { 9, 8, 7 }, cipher.EncryptDelegated(key, sealedData, aad));
        Assert.ThrowsAny<Exception>(() => cipher.EncryptDelegated(key, sealedData, [1, 2]));

        List<byte[]> wrapped = cipher.LoadKeys([HybridKeyWrapper.ExportRsaPublicKeyPem(TestKeys.Mine.Public)], key);
        Assert.Equal(key, cipher.WrapKey(TestKeys.Mine.Private, wrapped));
        Assert.Throws<DecryptionException>(() => cipher.WrapKey(TestKeys.Other.Private, wrapped));
    }
}
