/*
 * Builds a JSON object from a recipient's RSA public key and, when present, its second public key,
 * then hashes the canonical form with SHA-256 to get a key identifier. The identifier is the
 * 32-byte digest in Base64Url, which is 43 characters.
 */
using System;
using System.Buffers.Text;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

using Crypto;
using bc;

namespace Envelope
{
    /// <summary>
    /// Derives key identifiers as SHA-256 thumbprints of a canonical JSON
    /// description of a recipient's public keys.
    /// </summary>
    public static class KeyIdentity
    {
        internal const string RsaKeyKind = "rsa";
        internal const string KemKeyKind = "kem";

        internal static string ComputeThumbprint(JsonObject jwk)
        {
            JsonElement element = JsonSerializer.SerializeToElement(jwk);
            byte[] digest = SHA256.HashData(JsonCanonicalizer.Canonicalize(element));
            return Base64Url.EncodeToString(digest);
        }

        public static string ComputeKeyId(KeyEntry key)
        {
            return ComputeThumbprint(BuildJwk(key));
        }

        internal static JsonObject BuildJwk(KeyEntry key)
        {
            var jwk = new JsonObject();
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportFromPem(key.GetKey());
                // The RSA key is stored as its full DER SubjectPublicKeyInfo, while the second key
                // keeps only its raw key bits. Two entries with the same RSA key but different
                // second keys therefore get different identifiers.
                jwk[Messages.RsaField()] = Base64Url.EncodeToString(rsa.ExportSubjectPublicKeyInfo());
            }

            if (!string.IsNullOrEmpty(key.GetValue()))
            {
                jwk[Messages.KemField()] = Base64Url.EncodeToString(ReadSubjectPublicKey(key.GetValue()));
            }

            return jwk;
        }

        private static byte[] ReadSubjectPublicKey(string pem)
        {
            PemFields fields = PemEncoding.Find(pem);
            (int offset, int length) = fields.Base64Data.GetOffsetAndLength(pem.Length);
            byte[] der = Convert.FromBase64String(pem.Substring(offset, length));

            // Enters the outer SubjectPublicKeyInfo sequence, skips the algorithm identifier and
            // returns the bit string's bytes, discarding the unused-bit count.
            AsnReader subjectPublicKeyInfo = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            subjectPublicKeyInfo.ReadSequence();
            return subjectPublicKeyInfo.ReadBitString(out _);
        }
    }
}
