/*
 * Signs a JSON object by canonicalising it, signing those bytes with RSA-PSS over SHA-256, and
 * storing the base64url signature in a nested object under Messages.aQ(). Verification removes
 * that object from a copy, canonicalises the copy again and checks the signature with the
 * certificate's RSA key. Signing and verifying agree because both canonicalise the object without
 * the signature member.
 */
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using bc;
using Envelope;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Crypto;

namespace Attestation;

/// <summary>
/// Signs JSON objects with RSA-PSS-SHA256 over their canonical form and verifies such signatures.
/// </summary>
public static class JsonSigner
{
    private const string SignatureSection = "sig";
    private const string ClassicSection = "classic";
    private const string PostQuantumSection = "pq";

    /// <summary>
    /// Base64URL-no-padding SHA-256 of <paramref name="buffer"/>: the
    /// 43-character fingerprint.
    /// </summary>
    public static string ComputeSha256Base64Url(byte[] buffer)
        => Base64Url.EncodeToString(SHA256.HashData(buffer));

    public static JsonObject SignJson(JsonObject content, AsymmetricCipherKeyPair keyPair)
    {
        // Serialised before the signature member is added, matching the copy that verification
        // rebuilds after removing it.
        var encoded = JsonSerializer.SerializeToElement(content);

        byte[] sig;
        using (var rsa = ((RsaSecurityKey)HybridKeyWrapper.ToRsaSecurityKey(keyPair)).Rsa)
            sig = rsa.SignData(JsonCanonicalizer.Canonicalize(encoded), HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

        // The content object is changed in place and returned, so callers holding it see the
        // signature member.
        content[Messages.aQ()] = new JsonObject { [Messages.aq()] = Base64Url.EncodeToString(sig) };
        return content;
    }

    /// <summary>RSA-PSS-SHA256 with the certificate's public key.</summary>
    public static bool VerifyRsaPss(X509Certificate2 certificate, byte[] data, byte[] signature)
    {
        using var rsa = certificate.GetRSAPublicKey();
        // A certificate with no RSA key, such as an EC certificate, fails verification instead of
        // throwing.
        if (rsa is null)
            return false;
        return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
    }

    public static bool VerifyJsonSignature(JsonObject content, X509Certificate2 certificate)
    {
        if (content[Messages.aQ()] is not JsonObject header ||
            header[Messages.aq()] is not JsonValue va ||
            !va.TryGetValue<string>(out string sigB64))
            return false;

        // Strip the signature before re-canonicalising.
        var signed_content = (JsonObject)content.DeepClone();
        // A deep copy keeps the caller's object intact while the signature member is removed.
        signed_content.Remove(Messages.aQ());

        byte[] encoded, sig;
        try
        {
            encoded = JsonCanonicalizer.Canonicalize(JsonSerializer.SerializeToElement(signed_content));
            sig = Base64Url.DecodeFromChars(sigB64);
        }
        // Malformed base64url in the signature reads as unverified.
        catch (FormatException)
        {
            return false;
        }

        // The optional Messages.aR() member of the signature object is passed on as the expected
        // value; it stays null when absent or not a string.
        string expected = null;
        if (header[Messages.aR()] is JsonValue jv)
            jv.TryGetValue<string>(out expected);

        // NoOpValidator is consulted only after the RSA signature holds.
        if (VerifyRsaPss(certificate, encoded, sig))
            return NoOpValidator.Validate(encoded, expected);
        return false;
    }
}
