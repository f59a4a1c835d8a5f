using System;
using System.Text.Json.Nodes;
using Crypto;
using Attestation;
using LanroRen.Core;
using Org.BouncyCastle.Crypto;

namespace Envelope;

/// <summary>
/// Implements <see cref="ITokenIssuer"/>. An attestation is a canonical
/// JSON object that binds a subject to a CU key and to the certificate of the
/// signing key pair, with its issue time and the certificate's expiry, signed
/// with that key pair.
/// </summary>
public class AttestationIssuer : ITokenIssuer
{
    /// <summary>The only supported attestation format version.</summary>
    private const int FormatVersion = 1;

    /// <summary>The self-assertion type label.</summary>
    private const string SelfAssertionType = "cu-attestation";

    /// <summary>The group attestation type label.</summary>
    private const string GroupAttestationType = "group-attestation";

    private readonly KeyConfiguration _log;

    /// <summary>
    /// Initializes a new instance of the <see cref="AttestationIssuer"/> class.
    /// </summary>
    /// <param name="log">The key configuration whose keys sign the attestations.</param>
    public AttestationIssuer(KeyConfiguration log)
    {
        _log = log;
    }

    /// <inheritdoc />
    public string? Issue(string subject, string signerCertificate, DateTimeOffset issuedAt)
    {
        return Build(
            bc.Messages.W(),
            subject,
            _log.GetPublicKey(),
            ((IKeyHolder)_log).GetKeyPair(RsaKeyType.Alternate),
            signerCertificate,
            issuedAt);
    }

    string ITokenIssuer.CreateToken(string subject, string signerCertificate, DateTimeOffset issuedAt) => Issue(subject, signerCertificate, issuedAt);

    /// <summary>
    /// Produces an attestation signed with the given key pair, using the CU key
    /// of <paramref name="log"/>.
    /// </summary>
    /// <returns>The JSON attestation, or null.</returns>
    public static string? IssueWithKey(
        string subject,
        KeyConfiguration log,
        AsymmetricCipherKeyPair pair,
        string signerCertificate,
        DateTimeOffset issuedAt)
    {
        // Uses label w, so Parse rejects attestations issued through this method.
        return Build(
            bc.Messages.w(),
            subject,
            log.GetPublicKey(),
            pair,
            signerCertificate,
            issuedAt);
    }

    /// <summary>
    /// Assembles and signs an attestation around a creator key (<paramref name="cuKey"/>),
    /// returning null if the key is missing or the certificate does not belong to the key pair.
    /// </summary>
    /// <param name="type">The attestation type label.</param>
    /// <param name="subject">The subject being vouched for.</param>
    /// <param name="cuKey">The CU key whose identifier is embedded.</param>
    /// <param name="signerKeyPair">The key pair which signs the attestation.</param>
    /// <param name="signerCertificate">The signer certificate.</param>
    /// <param name="issuedAt">The issue time.</param>
    /// <returns>The JSON attestation, or null.</returns>
    private static string? Build(
        string type,
        string subject,
        KeyEntry cuKey,
        AsymmetricCipherKeyPair signerKeyPair,
        string signerCertificate,
        DateTimeOffset issuedAt)
    {
        // Null when the certificate text does not match the key pair; cuKey is only checked
        // afterwards.
        Org.BouncyCastle.X509.X509Certificate? signerCert =
            HybridKeyWrapper.ParseCertificateForKey(signerCertificate, signerKeyPair);
        if (cuKey == null || signerCert == null)
            return null;

        return
            JsonSigner.SignJson(new JsonObject
            {
                [bc.Messages.J()] = FormatVersion,
                [bc.Messages.j()] = type,
                [bc.Messages.X()] = subject,
                [bc.Messages.x()] = KeyIdentity.ComputeKeyId(cuKey),
                [bc.Messages.Y()] = JsonSigner.ComputeSha256Base64Url(signerCert.GetEncoded()),
                [bc.Messages.M()] = UtcDateFormatter.FormatUtc(issuedAt),
                [bc.Messages.y()] = UtcDateFormatter.FormatUtc(new DateTimeOffset(signerCert.NotAfter))
            },
                signerKeyPair).ToJsonString();
    }

    /// <summary>
    /// Parses an attestation JSON string back into an
    /// <see cref="ConnectionInfo"/>, returning null if the text is not valid JSON, does not
    /// carry the supported version or label, or is missing a field.
    /// </summary>
    /// <param name="json">The attestation JSON text.</param>
    /// <returns>The decoded attestation, or null.</returns>
    public static ConnectionInfo? Parse(string json)
    {
        JsonObject? obj;
        try {
            // A JSON array or scalar at the top level gives null through the cast rather than an
            // exception.
            obj = JsonNode.Parse(json) as JsonObject;
        }
        catch (System.Text.Json.JsonException) {
            return null;
        }

        // The version must be the number 1; a string "1" fails HasIntValue.
        if (obj == null
            || !JsonNodeHelper.HasIntValue(obj, bc.Messages.J(), FormatVersion)
            || JsonNodeHelper.GetString(obj, bc.Messages.j()) != bc.Messages.W())
            return null;

        string? subject = JsonNodeHelper.GetString(obj, bc.Messages.X());
        string? cuKey = JsonNodeHelper.GetString(obj, bc.Messages.x());
        string? signerCertDer = JsonNodeHelper.GetString(obj, bc.Messages.Y());
        // Both timestamps must parse; an empty subject, key id or fingerprint also rejects the
        // attestation.
        if (string.IsNullOrEmpty(subject)
            || string.IsNullOrEmpty(cuKey)
            || string.IsNullOrEmpty(signerCertDer)
            || !UtcDateFormatter.TryParseUtc(JsonNodeHelper.GetString(obj, bc.Messages.M()), out DateTimeOffset issuedAt)
            || !UtcDateFormatter.TryParseUtc(JsonNodeHelper.GetString(obj, bc.Messages.y()), out DateTimeOffset expiresAt))
            return null;

        return new ConnectionInfo(subject, cuKey, signerCertDer, issuedAt, expiresAt);
    }

    /// <summary>
    /// These literals are not used by Build or Parse, which take their field names from
    /// bc.Messages.
    /// </summary>
    private static class ClaimNames
    {
        public const string Version = "v";
        public const string Type = "type";
        public const string Subject = "subject";
        public const string CuFingerprint = "cuFp";
        public const string SignerCertFingerprint = "signerCertFp";
        public const string IssuedAt = "issuedAt";
        public const string ExpiresAt = "expiresAt";
    }
}
