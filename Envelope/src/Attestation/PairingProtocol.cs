using System.Buffers.Text;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using bc;
using LanroRen.Core.Interco;
using Envelope;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Crypto;

namespace Attestation;

/// <summary>
/// Implements the pairing wire protocol: session ids and codes, envelopes, sealed blocks,
/// confirmations and the short-lived JWTs signed with cs1.
/// </summary>
public class PairingProtocol : IPairingProtocol
{
    // Lifetime, in seconds, of an issued JWT.
    private const long JwtLifetimeSeconds = 50;

    /// <summary>
    /// Codes are drawn uniformly from 0 to 999,999, so there are one million possible codes; the
    /// format string applied in NewCode sets how they are printed.
    /// </summary>
    private const int CodeRange = 1_000_000;

    /// <summary>
    /// Sixteen random bytes give 128 bits of session id and encode to 22 Base64Url characters with
    /// no padding.
    /// </summary>
    private const int SessionIdLength = 16;

    private static readonly JsonSerializerOptions WebJsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>The opening hello message for the session.</summary>
    /// <inheritdoc />
    public JsonObject Hello(string sessionId) => WireMessages.CreateMessage(PairingMessageType.Hello, sessionId);

    /// <summary>The owner's session public key from a session-key message, or null when it is the wrong type, id, or a key whose serialized form differs from expectedFingerprint.</summary>
    /// <inheritdoc />
    public SessionPublicKey ReadSessionKey(JsonObject message, string sessionId, string expectedFingerprint)
    {
        // The type, version and session id are checked before any key field is read, so a message
        // for another session never reaches key parsing.
        if (!WireMessages.IsMessageOfType(message, PairingMessageType.SessionKey, sessionId) ||
            message[Messages.Be()] is not JsonObject key)
            return null;

        SessionPublicKey publicKey;

        try
        {
            // Both key parts must be present and valid Base64Url; a malformed field throws
            // FormatException, which is caught below.
            publicKey = SessionKeyCrypto.CreatePublicKey(WireMessages.ReadBase64Field(key, Messages.ab()), WireMessages.ReadBase64Field(key, Messages.aC()));
        }
        catch (FormatException)
        {
            // Bad encoding is treated like a wrong key: the caller gets null rather than an
            // exception.
            return null;
        }

        // The key is accepted only when its serialized form matches the fingerprint the caller
        // already holds, which binds it to what the two devices compared out of band.
        return publicKey == null || SessionKeyCrypto.SerializePublicKey(publicKey) != expectedFingerprint ? null : publicKey;
    }

    /// <inheritdoc />
    public string NewSessionId() =>
        Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(SessionIdLength));

    /// <inheritdoc />
    public string NewCode() =>
        RandomNumberGenerator.GetInt32(CodeRange).ToString(Messages.BF(), CultureInfo.InvariantCulture);

    /// <summary>The pairing block: its content sealed to the session public key.</summary>
    /// <inheritdoc />
    public JsonObject SealBlock(SessionPublicKey sessionPublicKey, string sessionId, PairingBlockContent content)
    {
        // The inner message carries the envelope fields as well, so after decryption it can be
        // checked with the same type and session test as any other message.
        JsonObject inner = WireMessages.CreateMessage(PairingMessageType.Block, sessionId);
        inner[Messages.Bb()] = content.SessionId;
        inner[Messages.Bf()] = content.Code;
        inner[Messages.BG()] = Base64Url.EncodeToString(content.SigningCertificate);
        // The fingerprint is the SHA-256 of the same certificate bytes placed in the previous
        // field, so a reader can check one against the other.
        inner[Messages.Bg()] = JsonSigner.ComputeSha256Base64Url(content.SigningCertificate);
        inner[Messages.y()] = UtcDateFormatter.FormatUtc(content.ExpiresAt);
        inner[Messages.BB()] = JsonSerializer.SerializeToNode(content.Keys, WebJsonOptions);

        // The outer envelope holds only the type and session id in clear; EncryptPayload adds the
        // sealed inner message to it.
        JsonObject message = WireMessages.CreateMessage(PairingMessageType.Block, sessionId);
        // The associated data ties the ciphertext to this session id, so a block sealed for one
        // session fails to open under another.
        SessionKeyCrypto.EncryptPayload(message, sessionPublicKey, JsonSerializer.SerializeToUtf8Bytes(inner), Aad(sessionId));
        return message;
    }

    /// <summary>A JWT for the session carrying the request id and fingerprint, signed with the key pair.</summary>
    /// <inheritdoc />
    public string IssueJwt(
        AsymmetricCipherKeyPair cs1, IReadOnlyList<byte[]> credentialCertificates,
        string sessionId, string pairingCode, string requestId, string requestFingerprint, DateTimeOffset issuedAt)
    {
        // The session id is passed in the audience position and the pairing code in the session-id
        // position of BuildPayload.
        JwtPayload payload = BuildPayload(credentialCertificates, sessionId, pairingCode, issuedAt);
        payload[Messages.BH()] = requestId;
        payload[Messages.Bh()] = requestFingerprint;
        return SignPayload(cs1, credentialCertificates, payload);
    }

    /// <summary>The request JWT: the common payload alone.</summary>
    /// <inheritdoc />
    public string IssueRequestJwt(
        AsymmetricCipherKeyPair cs1, IReadOnlyList<byte[]> credentialCertificates,
        string userId, string sessionId, DateTimeOffset issuedAt) =>
        SignPayload(cs1, credentialCertificates, BuildPayload(credentialCertificates, userId, sessionId, issuedAt));

    /// <summary>The common payload: issuer fingerprint, audience, session id, issue and expiry times and a fresh token id; the caller adds what differs.</summary>
    private static JwtPayload BuildPayload(
        IReadOnlyList<byte[]> credentialCertificates, string audience, string sessionId, DateTimeOffset issuedAt)
    {
        // Times are whole Unix seconds; for example, issuedAt 1,000 gives an expiry of 1,050 with
        // the 50-second lifetime.
        long issued = issuedAt.ToUnixTimeSeconds();

        // Each call draws a new GUID for the token id, so two tokens issued in the same second
        // still differ.
        return new JwtPayload
        {
            [Messages.BI()] = JsonSigner.ComputeSha256Base64Url(credentialCertificates[0]),
            [Messages.af()] = audience,
            [Messages.Bi()] = sessionId,
            [Messages.BJ()] = issued,
            [Messages.Bj()] = issued + JwtLifetimeSeconds,
            [Messages.BK()] = Guid.NewGuid().ToString(),
        };
    }

    /// <summary>Signs the payload with the key pair's RSA key, listing the certificates in the header.</summary>
    private static string SignPayload(
        AsymmetricCipherKeyPair cs1, IReadOnlyList<byte[]> credentialCertificates, JwtPayload payload)
    {
        List<string> chain = [];

        // Certificates keep their order and use standard Base64 rather than Base64Url, as the
        // header chain field requires; the first is the one hashed for the issuer.
        foreach (byte[] certificate in credentialCertificates)
        {
            chain.Add(Convert.ToBase64String(certificate));
        }

        // The signing algorithm is fixed by the constant passed here, not read from the key.
        JwtHeader header = new(new SigningCredentials(HybridKeyWrapper.ToRsaSecurityKey(cs1), Messages.Bk()))
        {
            [Messages.BL()] = chain,
        };

        return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
    }

    /// <summary>The confirmation message, signed with cs1.</summary>
    /// <inheritdoc />
    public JsonObject Confirmation(AsymmetricCipherKeyPair cs1, string sessionId, string requestId, string csig, string results, DateTimeOffset expiresAt)
    {
        JsonObject message = WireMessages.CreateMessage(PairingMessageType.Confirmed, sessionId);
        message[Messages.Bb()] = requestId;
        message[Messages.Bl()] = csig;
        message[Messages.BM()] = results;
        message[Messages.y()] = UtcDateFormatter.FormatUtc(expiresAt);
        // Signing is the last step so that every field set above is covered by the signature.
        return JsonSigner.SignJson(message, cs1);
    }

    /// <summary>The expiry when a paired message is well-formed and names our request.</summary>
    /// <inheritdoc />
    public DateTimeOffset? ReadPaired(JsonObject message, string code, string requestId) =>
        WireMessages.IsMessageOfType(message, PairingMessageType.Paired, code) &&
        JsonNodeHelper.GetString(message, Messages.Bb()) == requestId &&
        UtcDateFormatter.TryParseUtc(JsonNodeHelper.GetString(message, Messages.y()), out DateTimeOffset expiry)
            ? expiry
            : null;

    /// <summary>
    /// The associated data pairs a fixed label with the context, so data sealed with another label
    /// does not decrypt here.
    /// </summary>
    private static byte[] Aad(string context) => SessionKeyCrypto.EncodeUtf8Pair(Messages.Bm(), context);
}
