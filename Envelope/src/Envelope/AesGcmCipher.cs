/*
 * Pairs content encryption with key wrapping. The byte-array Encrypt seals data with AES-GCM
 * itself, while the other members hand their work to HybridKeyWrapper; the string overload first
 * parses each PEM text into a key parameter for the key-parameter overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Envelope;
using Attestation;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Envelope;

public class AesGcmCipher
{
    private readonly ILogger<AesGcmCipher> _logger;

    public AesGcmCipher(
        ILogger<AesGcmCipher> logger)
    {
        this._logger = logger;
    }

    // Content AES-GCM: a random one-block nonce followed by the ciphertext
    // with its tag appended yields nonce || ciphertext || tag.
    // Non-deterministic on purpose.
    public byte[] Encrypt(byte[] key, byte[] data, byte[]? aad = null)
    {
        var cipher = new GcmBlockCipher(new AesEngine());
        var keyParam = new KeyParameter(key);

        // GetBlockSize is 16 for the AES engine, so the nonce is 16 bytes, filled by a new
        // SecureRandom on every call.
        var nonce = new byte[cipher.GetBlockSize()];
        new SecureRandom().NextBytes(nonce);

        var parameters = new AeadParameters(keyParam, 128, nonce, aad);
        cipher.Init(true, parameters);

        // GetOutputSize adds the 16-byte tag set by the 128-bit MAC size above, so 10 bytes of
        // data give 26 and the returned array is 16 + 26 = 42 bytes.
        var cipherText = new byte[cipher.GetOutputSize(data.Length)];
        int processed = cipher.ProcessBytes(data, 0, data.Length, cipherText, 0);
        cipher.DoFinal(cipherText, processed);

        var result = new byte[nonce.Length + cipherText.Length];
        Buffer.BlockCopy(nonce, 0, result, 0, nonce.Length);
        Buffer.BlockCopy(cipherText, 0, result, nonce.Length, cipherText.Length);

        return result;
    }

    public byte[] Decrypt(byte[] key, byte[] ciphertext, byte[]? aad = null)
    {
        return HybridKeyWrapper.AesGcmDecrypt(key, ciphertext, aad);
    }

    public List<byte[]> Encrypt(
        IEnumerable<string> publicKeys,
        byte[]? ptk)
    {
        // Select is deferred, so each PEM is parsed only as WrapKeyForAll enumerates the sequence.
        return Encrypt(publicKeys.Select(r => HybridKeyWrapper.ParseRsaPublicKeyPem(r)), ptk);
    }

    public List<byte[]> Encrypt(
        IEnumerable<AsymmetricKeyParameter> publicKeys,
        byte[]? ptk)
    {
        return HybridKeyWrapper.WrapKeyForAll(publicKeys, ptk);
    }

    public byte[] Decrypt(
        AsymmetricKeyParameter rsa,
        IEnumerable<byte[]> symmetricKeys)
    {
        return HybridKeyWrapper.RsaOaepDecryptAny(rsa, symmetricKeys);
    }
}
