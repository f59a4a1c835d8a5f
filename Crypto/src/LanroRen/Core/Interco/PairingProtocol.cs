/*
 * Defines the vocabulary of a pairing side channel: the message types, the key-grant status and
 * the records that carry verified JWT details, confirmations and session public keys.
 * IPairingProtocol builds and reads the JSON messages. Nearly every method takes the pairing id,
 * and the SessionPublicKey that ReadSessionKey returns is the value SealBlock needs to seal a
 * block. JWT issuing takes an account key pair, a certificate chain as byte arrays and an explicit
 * issue time.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Crypto;

namespace LanroRen.Core.Interco;

public enum PairingMessageType
{
    Hello,
    SessionKey,
    Block,
    Confirmed,
    Paired,
    KeyRequest,
    KeyResponse,
    GroupAttestationRequest,
    GroupAttestationResponse,
    EpochAttestationRequest,
    EpochAttestationResponse
}

public enum KeyStatus { Granted, Denied }

/// <summary>Expectations a pairing JWT is verified against.</summary>
public sealed record PairingJwtExpectation(string Audience, string Email, string PairingId, string SessionKeyFingerprint);

/// <summary>
/// Holds the result of checking a pairing JWT: the signer certificate, its fingerprint, the token
/// id and the expiry.
/// </summary>
public sealed record VerifiedPairingJwt(X509Certificate2 Signer, string SignerFingerprint, string TokenId, DateTimeOffset ExpiresAt);

/// <summary>
/// Unlike VerifiedPairingJwt, this record also carries the Email that was read from the request
/// token.
/// </summary>
public sealed record VerifiedRequestJwt(X509Certificate2 Signer, string SignerFingerprint, string Email, string TokenId, DateTimeOffset ExpiresAt);

public sealed record PairingConfirmation(string SessionId, DateTimeOffset ExpiresAt);

/// <summary>The two public keys carried in the SessionKey message.</summary>
public sealed record SessionPublicKey(byte[] Rsa, byte[] Kem)
{
    /// <summary>
    /// The fixed byte length for the Kem key; the Rsa key has no matching constant.
    /// </summary>
    public const int KemLength = 1568;
}

/// <summary>The pairing side channel: message construction and parsing.</summary>
public interface IPairingProtocol
{
    JsonObject Hello(string pairingId);

    SessionPublicKey ReadSessionKey(JsonObject message, string pairingId, string linkFingerprint);

    string NewSessionId();

    string NewCode();

    JsonObject SealBlock(SessionPublicKey sessionKey, string pairingId, PairingBlockContent content);

    /// <summary>
    /// IssueJwt also takes a pairingId and a sessionKeyFingerprint, while IssueRequestJwt takes
    /// only email, audience and issue time.
    /// </summary>
    string IssueJwt(
        AsymmetricCipherKeyPair accountKey,
        IReadOnlyList<byte[]> certificateChain,
        string email,
        string audience,
        string pairingId,
        string sessionKeyFingerprint,
        DateTimeOffset issuedAt);

    string IssueRequestJwt(
        AsymmetricCipherKeyPair accountKey,
        IReadOnlyList<byte[]> certificateChain,
        string email,
        string audience,
        DateTimeOffset issuedAt);

    JsonObject Confirmation(
        AsymmetricCipherKeyPair accountKey,
        string pairingId,
        string sessionId,
        string sessionKeyFingerprint,
        string email,
        DateTimeOffset sessionExpiresAt);

    /// <summary>
    /// Returns a nullable DateTimeOffset, so callers must handle the case where no value comes
    /// back.
    /// </summary>
    DateTimeOffset? ReadPaired(JsonObject message, string pairingId, string sessionId);
}
