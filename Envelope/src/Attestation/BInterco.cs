/*
 * Builds and checks the messages of a pairing exchange between two parties. Outgoing messages come
 * from WireMessages and carry either a session public key pair or a timestamped value. Incoming
 * tokens pass through VerifyTokenCore, which decodes the three segments, loads the header's
 * certificate chain and hands the signer to ValidateSignedToken for chain, signature, fingerprint,
 * audience, lifetime, subject and token-id checks. VerifyPairingToken or VerifyRequestToken then
 * apply their own payload rules. A successful result owns the signer certificate, and a failed one
 * has already disposed it. SessionKeyCrypto checks session public keys and encrypts payloads with
 * AES-GCM under a fresh key wrapped for the peer's RSA and ML-KEM keys.
 */
using System;
using System.Buffers.Binary;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using LanroRen.Core.Interco;

namespace Attestation;

public class PairingException : Crypto.CryptoException
{
    public PairingException(string message) : base(message) { }
}

public class PairingRejectedException : Crypto.CryptoException
{
    /// <summary>
    /// The parameterless form takes its message from bc.Messages, so callers can throw it without
    /// text of their own.
    /// </summary>
    public PairingRejectedException() : base(bc.Messages.By()) { }

    public PairingRejectedException(string message) : base(message) { }
}

public class PairingExpiredException : Crypto.CryptoException
{
    /// <summary>
    /// The parameterless form takes its default message from bc.Messages, as the rejected exception
    /// does.
    /// </summary>
    public PairingExpiredException() : base(bc.Messages.BZ()) { }

    public PairingExpiredException(string message) : base(message) { }
}

public class PairingCancelledException : Crypto.CryptoException
{
    public PairingCancelledException(string message) : base(message) { }
}

public static class PairingProtocol2
{
    /// <summary>
    /// Despite the name, this caps a token's lifetime: expiresAt minus issuedAt may be at most 60
    /// seconds.
    /// </summary>
    public static readonly TimeSpan MaxClockSkew = TimeSpan.FromSeconds(60);
    /// <summary>
    /// Slack applied on both ends of the lifetime window when comparing against the caller's clock.
    /// </summary>
    public static readonly TimeSpan ClockTolerance = TimeSpan.FromSeconds(30);

    public const string Algorithm = "PS256";
    /// <summary>
    /// Checked in characters on the raw token before any splitting or decoding, so oversized input
    /// is refused cheaply.
    /// </summary>
    public const int MaxTokenLength = 32768;

    public static PairingMessageType? ParseMessageType(JsonObject message, string exchangeId)
    {
        // Returns null unless HasIntValue accepts the field with the value 1 and the exchange-id
        // field equals exchangeId exactly, so messages from another exchange are ignored instead
        // of misread.
        if (!global::Envelope.JsonNodeHelper.HasIntValue(message, bc.Messages.J(), 1) ||
            global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.BN()) != exchangeId)
        {
            return null;
        }

        var type = global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.j());
        // A missing type string gives null; otherwise PairingMessages.TypeOf decides the mapping.
        return type is null ? null : PairingMessages.TypeOf(type);
    }

    public static JsonObject CreateKeyOffer(string exchangeId, SessionPublicKey key)
    {
        var message = WireMessages.CreateMessage(PairingMessageType.Hello, exchangeId);
        // Uses the same two field names and base64url encoding as SerializePublicKey, so a
        // receiver can rebuild the thumbprint from this object's shape.
        message[bc.Messages.Be()] = new JsonObject
        {
            [bc.Messages.ab()] = Base64Url.EncodeToString(key.Rsa),
            [bc.Messages.aC()] = Base64Url.EncodeToString(key.Kem),
        };
        return message;
    }

    public static JsonObject CreateTimestampedMessage(string exchangeId, string value, DateTimeOffset timestamp)
    {
        var message = WireMessages.CreateMessage(PairingMessageType.Paired, exchangeId);
        message[bc.Messages.Bb()] = value;
        message[bc.Messages.y()] = UtcDateFormatter.FormatUtc(timestamp);
        return message;
    }

    /// <summary>Verifies a pairing token and checks that it is bound to the expected email,
    /// pairing id and session-key fingerprint.</summary>
    public static (LanroRen.Core.Interco.VerifiedPairingJwt? Verified, string? Error) VerifyPairingToken(
        string token,
        PairingJwtExpectation expectation,
        X509Certificate2Collection trustedRoots,
        DateTimeOffset now)
    {
        // VerifyTokenCore has already disposed the signer when it fails, so only a successful
        // result arrives here holding a live certificate.
        var (header, payload) = VerifyTokenCore(token, expectation.Audience, trustedRoots, now);
        if (header.Verified is null)
        {
            return header;
        }

        string? error = null;
        // The claim is compared through TextNormalizer equivalence, while the pairing id and
        // fingerprint below must match exactly; a missing claim reads as null and fails unless the
        // expectation is also null.
        if (!global::Crypto.TextNormalizer.AreEquivalent(GetStringClaim(payload, bc.Messages.af()), expectation.Email))
        {
            error = bc.Messages.Bn();
        }
        else if (GetStringClaim(payload, bc.Messages.BH()) != expectation.PairingId)
        {
            error = bc.Messages.BO();
        }
        else if (GetStringClaim(payload, bc.Messages.Bh()) != expectation.SessionKeyFingerprint)
        {
            error = bc.Messages.Bo();
        }

        if (error is not null)
        {
            // The verified result owned the signer; it is released here because the caller never
            // receives it on this path.
            header.Verified.Signer.Dispose();
            return Fail(error);
        }

        return header;
    }

    /// <summary>Verifies a request token. Tokens that carry a pairing id are rejected.</summary>
    public static (LanroRen.Core.Interco.VerifiedRequestJwt? Verified, string? Error) VerifyRequestToken(
        string token,
        string audience,
        X509Certificate2Collection trustedRoots,
        DateTimeOffset now)
    {
        // The core result is typed as a pairing JWT; its signer, fingerprint, token id and expiry
        // are reused below for the request result.
        var (pairing, payload) = VerifyTokenCore(token, audience, trustedRoots, now);
        if (pairing.Verified is null)
        {
            return (null, pairing.Error);
        }

        // Any string-valued pairing-id claim means the token is a pairing token, so it cannot be
        // used as a request.
        if (GetStringClaim(payload, bc.Messages.BH()) != null)
        {
            pairing.Verified.Signer.Dispose();
            return (null, bc.Messages.BP());
        }

        var verified = pairing.Verified;
        // Ownership of the signer certificate moves into the request result, which the caller must
        // dispose.
        return (
            new LanroRen.Core.Interco.VerifiedRequestJwt(
                verified.Signer,
                verified.SignerFingerprint,
                CertificateChainValidator.GetSubjectCommonName(verified.Signer),
                verified.TokenId,
                verified.ExpiresAt),
            null);
    }

    // Checks shared by both token kinds: structure, header, certificate chain, signature and lifetime.
    // The caller then applies its own binding rules to the payload.
    private static ((LanroRen.Core.Interco.VerifiedPairingJwt? Verified, string? Error) Result, JsonElement Payload) VerifyTokenCore(
        string token,
        string audience,
        X509Certificate2Collection trustedRoots,
        DateTimeOffset now)
    {
        // A null, empty or overlong token fails before Split runs.
        if (string.IsNullOrEmpty(token) || token.Length > MaxTokenLength)
        {
            return (Fail(bc.Messages.Bp()), default);
        }

        var parts = token.Split('.');
        // Exactly two separators are required; a token with an extra segment such as "a.b.c.d" is
        // rejected.
        if (parts.Length != 3)
        {
            return (Fail(bc.Messages.BQ()), default);
        }

        JsonElement header, payload;
        byte[] signature;
        try
        {
            // Base64url decoding errors surface as FormatException and bad JSON as JsonException;
            // both are mapped to the same failure.
            header = JsonSerializer.Deserialize<JsonElement>(Base64Url.DecodeFromChars(parts[0].AsSpan()));
            payload = JsonSerializer.Deserialize<JsonElement>(Base64Url.DecodeFromChars(parts[1].AsSpan()));
            signature = Base64Url.DecodeFromChars(parts[2].AsSpan());
        }
        catch (Exception ex) when (ex is FormatException or JsonException)
        {
            return (Fail(bc.Messages.Bq()), default);
        }

        // The header field named by BR() must equal Bk(); a missing or non-string value reads as
        // null and fails.
        if (GetStringClaim(header, bc.Messages.BR()) != bc.Messages.Bk())
        {
            return (Fail(bc.Messages.Br()), payload);
        }

        var x5c = ReadCertificateChain(header);
        if (x5c == null || x5c.Count == 0)
        {
            return (Fail(bc.Messages.BS()), payload);
        }

        // The first chain entry is the signing certificate; the others are only intermediates for
        // chain building.
        var signer = x5c[0];
        var rest = new X509Certificate2Collection();
        for (var index = 1; index < x5c.Count; index++)
        {
            rest.Add(x5c[index]);
        }

        ValueTuple<LanroRen.Core.Interco.VerifiedPairingJwt?, string?> result;
        try
        {
            result = ValidateSignedToken(parts, payload, signature, signer, rest, audience, trustedRoots, now);
        }
        finally
        {
            // Intermediates are disposed whether validation returns or throws; the signer is kept
            // because a success hands it to the caller.
            DisposeAll(rest);
        }

        if (result.Item1 == null)
        {
            // On failure nothing else references the signer, so it is released here.
            signer.Dispose();
        }

        return (result, payload);
    }

    private static (LanroRen.Core.Interco.VerifiedPairingJwt? Verified, string? Error) ValidateSignedToken(
        string[] parts,
        JsonElement payload,
        byte[] signature,
        X509Certificate2 signer,
        X509Certificate2Collection intermediates,
        string audience,
        X509Certificate2Collection trustedRoots,
        DateTimeOffset now)
    {
        // The chain is checked first, so signature and claim checks run only against a certificate
        // that chains to trustedRoots at time now.
        if (!CertificateChainValidator.ValidateChain(signer, intermediates, trustedRoots, now))
        {
            return Fail(bc.Messages.Bs());
        }

        // The signed bytes are the still-encoded first two segments joined by the BT() separator,
        // as ASCII, not the decoded JSON.
        var signingInput = Encoding.ASCII.GetBytes(parts[0] + bc.Messages.BT() + parts[1]);
        if (!JsonSigner.VerifyRsaPss(signer, signingInput, signature) ||
            !global::Envelope.NoOpValidator.Validate(signingInput, GetStringClaim(payload, bc.Messages.Bt())))
        {
            return Fail(bc.Messages.BU());
        }

        // The claim must equal the base64url SHA-256 of the signer's DER bytes, tying the payload
        // to the exact certificate in the header.
        var fingerprint = JsonSigner.ComputeSha256Base64Url(signer.RawData);
        if (GetStringClaim(payload, bc.Messages.BI()) != fingerprint)
        {
            return Fail(bc.Messages.Bu());
        }

        // An empty expected audience is refused outright, so a token without an audience claim
        // cannot match it.
        if (string.IsNullOrEmpty(audience) || GetStringClaim(payload, bc.Messages.Bi()) != audience)
        {
            return Fail(bc.Messages.BV());
        }

        var issuedAt = GetTimeClaim(payload, bc.Messages.BJ());
        var expiresAt = GetTimeClaim(payload, bc.Messages.Bj());
        // Example: issuedAt 1000 and expiresAt 1050 pass up to now 1079, since 1050 + 30 <= now
        // fails from 1080; a token issued at 1100 is accepted from now 1070 on. A lifetime of 61
        // seconds or a non-positive one is rejected.
        if (issuedAt == null || expiresAt == null || expiresAt <= issuedAt || expiresAt - issuedAt > MaxClockSkew ||
            expiresAt + ClockTolerance <= now || issuedAt - ClockTolerance > now)
        {
            return Fail(bc.Messages.Bv());
        }

        // The subject common name of the signer must be equivalent to the same claim that
        // VerifyPairingToken later compares with the expected value.
        if (!global::Crypto.TextNormalizer.AreEquivalent(GetStringClaim(payload, bc.Messages.af()), CertificateChainValidator.GetSubjectCommonName(signer)))
        {
            return Fail(bc.Messages.BW());
        }

        var tokenId = GetStringClaim(payload, bc.Messages.BK());
        if (string.IsNullOrEmpty(tokenId))
        {
            return Fail(bc.Messages.Bw());
        }

        // The non-null check above makes expiresAt.Value safe to read.
        return (new LanroRen.Core.Interco.VerifiedPairingJwt(signer, fingerprint, tokenId, expiresAt.Value), null);
    }

    /// <summary>Verifies a confirmation message: message type, expected fields, timestamp and
    /// signature. Returns null on any failure.</summary>
    public static PairingConfirmation? VerifyPairingConfirmation(
        JsonObject message,
        string exchangeId,
        X509Certificate2 signer,
        string expectedBinding,
        string expectedIdentity)
    {
        // Checks run cheapest first: message type and exchange id, then fields, and the signature
        // only at the end.
        if (!WireMessages.IsMessageOfType(message, PairingMessageType.Confirmed, exchangeId))
        {
            return null;
        }

        var value = global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.Bb());
        // The value must be non-empty, the binding must match exactly, the identity only by
        // TextNormalizer equivalence, and the timestamp must parse as UTC.
        if (string.IsNullOrEmpty(value) ||
            global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.Bl()) != expectedBinding ||
            !global::Crypto.TextNormalizer.AreEquivalent(global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.BM()), expectedIdentity) ||
            !UtcDateFormatter.TryParseUtc(global::Envelope.JsonNodeHelper.GetString(message, bc.Messages.y()), out var timestamp))
        {
            return null;
        }

        return !JsonSigner.VerifyJsonSignature(message, signer) ? null : new PairingConfirmation(value, timestamp);
    }

    private static (LanroRen.Core.Interco.VerifiedPairingJwt? Verified, string? Error) Fail(string error)
        => (null, error);

    /// <summary>
    /// Returns null for a non-object element, a missing property or a value of any other JSON kind,
    /// so numbers are never read as strings.
    /// </summary>
    private static string? GetStringClaim(JsonElement element, string name) => element.ValueKind == JsonValueKind.Object &&
                                                                               element.TryGetProperty(name, out var value) &&
                                                                               value.ValueKind == JsonValueKind.String
        ? value.GetString()
        : null;

    /// <summary>
    /// Only integral seconds that fit in Int64 are accepted; 1.5 or a quoted "1000" gives null.
    /// </summary>
    private static DateTimeOffset? GetTimeClaim(JsonElement element, string name) => element.ValueKind == JsonValueKind.Object &&
                                                                                    element.TryGetProperty(name, out var value) &&
                                                                                    value.ValueKind == JsonValueKind.Number &&
                                                                                    value.TryGetInt64(out var seconds)
        ? DateTimeOffset.FromUnixTimeSeconds(seconds)
        : null;

    /// <summary>
    /// Entries are decoded with standard base64, not base64url. The returned list owns every
    /// certificate in it, and on any failure the ones already loaded are disposed before null is
    /// returned.
    /// </summary>
    private static List<X509Certificate2>? ReadCertificateChain(JsonElement header)
    {
        if (header.ValueKind != JsonValueKind.Object ||
            !header.TryGetProperty(bc.Messages.BL(), out var chain) ||
            chain.ValueKind != JsonValueKind.Array)
        {
            return null;
        }

        var certificates = new List<X509Certificate2>();
        try
        {
            foreach (var entry in chain.EnumerateArray())
            {
                if (entry.ValueKind != JsonValueKind.String)
                {
                    DisposeAll(certificates);
                    return null;
                }

                // An entry that is not valid base64 throws FormatException and bad certificate
                // bytes throw CryptographicException; both reach the catch below.
                certificates.Add(X509CertificateLoader.LoadCertificate(Convert.FromBase64String(entry.GetString()!)));
            }
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            DisposeAll(certificates);
            return null;
        }

        return certificates;
    }

    /// <summary>
    /// Takes any enumerable, so both the list from ReadCertificateChain and an
    /// X509Certificate2Collection can be released.
    /// </summary>
    private static void DisposeAll(IEnumerable<X509Certificate2> certificates)
    {
        using var enumerator = certificates.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Dispose();
        }
    }
}

public static class SessionKeyCrypto
{
    private const int MaxRsaKeyLength = 1024;
    private const int MessageKeyLength = 32;
    private const int NonceLength = 12;
    private const int TagLength = 16;

    public static string SerializePublicKey(SessionPublicKey key)
        => global::Envelope.KeyIdentity.ComputeThumbprint(new JsonObject
        {
            [bc.Messages.ab()] = Base64Url.EncodeToString(key.Rsa),
            [bc.Messages.aC()] = Base64Url.EncodeToString(key.Kem),
        });

    public static SessionPublicKey? CreatePublicKey(byte[] rsa, byte[] kem)
    {
        // The KEM key must be exactly 1568 bytes and the RSA SubjectPublicKeyInfo at most 1024
        // bytes; null arrays are refused here rather than throwing later.
        if (rsa == null || kem == null || kem.Length != 1568 || rsa.Length > MaxRsaKeyLength)
        {
            return null;
        }

        try
        {
            using var key = RSA.Create();
            key.ImportSubjectPublicKeyInfo(rsa, out var bytesRead);
            // Import succeeds on a valid prefix, so comparing bytesRead rejects input with
            // trailing bytes after the key structure.
            if (bytesRead != rsa.Length)
            {
                return null;
            }
        }
        catch (CryptographicException)
        {
            return null;
        }

        return new SessionPublicKey(rsa, kem);
    }

    // Wraps the secret for the peer's RSA and ML-KEM public keys.
    internal static byte[] DeriveSharedSecret(SessionPublicKey key, byte[] secret)
        => HybridKeyWrapper.WrapKey(ExportRsaPublicKey(key), ExportKemPublicKeyPem(key), secret);

    /// <summary>Encrypts the payload with AES-GCM under a fresh message key and stores the wrapped
    /// key, the nonce and the ciphertext with its tag in the message, all base64url.</summary>
    internal static void EncryptPayload(JsonObject message, SessionPublicKey recipient, byte[] plaintext, byte[] associatedData)
    {
        // Each call draws a fresh 32-byte key, so no two messages share a content key.
        var messageKey = RandomNumberGenerator.GetBytes(MessageKeyLength);
        try
        {
            var wrappedKey = DeriveSharedSecret(recipient, messageKey);
            var nonce = RandomNumberGenerator.GetBytes(NonceLength);
            // Ciphertext and tag share one buffer: ciphertext first, then the 16-byte tag, so a
            // 100-byte plaintext yields 116 bytes.
            var output = new byte[plaintext.Length + TagLength];
            using var aes = new AesGcm(messageKey, TagLength);
            aes.Encrypt(nonce, plaintext, output.AsSpan(0, plaintext.Length), output.AsSpan(plaintext.Length), associatedData);
            message[bc.Messages.BE()] = Base64Url.EncodeToString(wrappedKey);
            message[bc.Messages.BX()] = Base64Url.EncodeToString(nonce);
            message[bc.Messages.Bx()] = Base64Url.EncodeToString(output);
        }
        finally
        {
            // The key is wiped even when wrapping or encryption throws; only the wrapped form
            // leaves this method.
            CryptographicOperations.ZeroMemory(messageKey);
        }
    }

    /// <summary>The two strings concatenated, UTF-8.</summary>
    internal static byte[] EncodeUtf8Pair(string first, string second) => Encoding.UTF8.GetBytes(first + second);

    // PKCS#1 form of the peer's RSA public key.
    private static byte[] ExportRsaPublicKey(SessionPublicKey key)
    {
        using var rsa = RSA.Create();
        // The key was already checked in CreatePublicKey, so the byte count is not checked again
        // here.
        rsa.ImportSubjectPublicKeyInfo(key.Rsa, out _);
        return rsa.ExportRSAPublicKey();
    }

    // The ML-KEM public key wrapped in a SubjectPublicKeyInfo structure, as PEM.
    private static string ExportKemPublicKeyPem(SessionPublicKey key)
    {
        // Builds SubjectPublicKeyInfo: an algorithm identifier holding only the OID, followed by
        // the raw key as a bit string with no unused bits.
        var writer = new AsnWriter(AsnEncodingRules.DER);
        using (writer.PushSequence())
        {
            using (writer.PushSequence())
            {
                writer.WriteObjectIdentifier(bc.Messages.BY());
            }

            writer.WriteBitString(key.Kem);
        }

        return PemEncoding.WriteString(bc.Messages.aM(), writer.Encode());
    }
}
