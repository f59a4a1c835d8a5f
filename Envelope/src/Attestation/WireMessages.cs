/*
 * Builds and checks the pairing protocol's JSON envelopes. Every envelope carries a version number
 * of 1, the wire name of its message type, and an id under a field the caller picks; the shorter
 * overloads put the session id under a default field. IsMessageOfType checks those same three
 * values, so a message passes only when its type, field and id all match what the caller expects.
 * ReadBase64Field turns a base64url string field into bytes. It gives null when the field is
 * missing and lets Base64Url's FormatException escape on malformed text. The nested classes hold
 * only the literal wire spellings of payload fields and token names.
 */
using System.Buffers.Text;
using System.Text.Json.Nodes;
using bc;
using LanroRen.Core.Interco;
using Envelope;

namespace Attestation;

/// <summary>
/// The pairing protocol's message envelopes and their field names.
/// </summary>
internal static class WireMessages
{
    /// <summary>A message envelope of the given type for the session.</summary>
    public static JsonObject CreateMessage(PairingMessageType type, string sessionId) => CreateMessage(type, Messages.BN(), sessionId);

    /// <summary>A message envelope of the given type carrying the given id under the given field.</summary>
    public static JsonObject CreateMessage(PairingMessageType type, string field, string id) =>
        new()
        {
            [Messages.J()] = 1,
            [Messages.j()] = PairingMessages.WireName(type),
            [field] = id,
        };

    /// <summary>A well-formed envelope of the given type for our session, or false.</summary>
    public static bool IsMessageOfType(JsonObject message, PairingMessageType type, string sessionId) =>
        IsMessageOfType(message, type, Messages.BN(), sessionId);

    /// <summary>A well-formed envelope of the given type carrying the given id under the given field, or false.</summary>
    public static bool IsMessageOfType(JsonObject message, PairingMessageType type, string field, string id) =>
        JsonNodeHelper.HasIntValue(message, Messages.J(), 1) &&
        JsonNodeHelper.GetString(message, Messages.j()) == PairingMessages.WireName(type) &&
        JsonNodeHelper.GetString(message, field) == id;

    /// <inheritdoc cref="JsonNodeHelper.GetString(JsonObject, string)"/>
    public static byte[] ReadBase64Field(JsonObject message, string name) =>
        JsonNodeHelper.GetString(message, name) is not { } value ? null : Base64Url.DecodeFromChars(value.AsSpan());

    /// <summary>
    /// Payload field names as literal wire strings. JSON property names are matched as whole,
    /// case-sensitive strings, so near neighbours such as csigCert and csigCertFp, or cs1 and
    /// cs1Fp, are separate keys.
    /// </summary>
    public static class PayloadFields
    {
        public const string ProtocolVersion = "v";
        public const string MessageType = "type";
        public const string PairingId = "pairingId";
        public const string Cs1Key = "cs1";
        public const string Rsa = "rsa";
        public const string Kem = "kem";
        public const string Envelope = "envelope";
        public const string Nonce = "nonce";
        public const string Ciphertext = "ciphertext";
        public const string SessionId = "sessionId";
        public const string Code = "code";
        public const string SigningCertificate = "csigCert";
        public const string SigningCertificateFingerprint = "csigCertFp";
        public const string ExpiresAt = "expiresAt";
        public const string Keys = "keys";
        public const string RequestId = "requestId";
        public const string IssuedAt = "issuedAt";
        public const string Ref = "ref";
        public const string Recipients = "recipients";
        public const string RecipientDigests = "recipientDigests";
        public const string Name = "name";
        public const string Data = "data";
        public const string Results = "results";
        public const string Status = "status";
        public const string Cs1Fingerprint = "cs1Fp";
        public const string UserId = "userId";
        public const string Subject = "subject";
        public const string Document = "document";
        public const string Context = "context";
        public const string KeyCommitment = "keyCommitment";
        public const string Signer = "signer";
    }

    /// <summary>
    /// Names used in signed tokens. alg and x5c are JOSE header parameters, while iss, sub, aud,
    /// iat, exp and jti are the registered JWT claims, so their spelling is fixed by the standard.
    /// </summary>
    public static class JwtClaims
    {
        public const string Algorithm = "alg";
        public const string X509Chain = "x5c";
        public const string Issuer = "iss";
        public const string Subject = "sub";
        public const string Audience = "aud";
        public const string IssuedAtClaim = "iat";
        public const string Expiry = "exp";
        public const string TokenId = "jti";
        /// <summary>
        /// pairing_id, cs1_fp and pq_sig are not registered claim names, so only parties that agree
        /// on these exact spellings will read them.
        /// </summary>
        public const string PairingIdClaim = "pairing_id";
        public const string Cs1FingerprintClaim = "cs1_fp";
        public const string PostQuantumSignature = "pq_sig";
    }
}
