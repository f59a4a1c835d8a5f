/*
 * Builds and answers group attestation requests on top of PairingMessageBuilder. A request carries
 * a signing identifier and a base64url key bundle. The responder reads the bundle with its key
 * configuration, issues an attestation with the first key found, and returns it as UTF-8 bytes
 * inside a status message. A missing bundle, or a bundle that yields no key, still gets a status
 * response without content; a request failing the pairing check or lacking the identifier gets
 * null.
 */
namespace Attestation;

using System;
using System.Buffers.Text;
using System.Text.Json.Nodes;
using Crypto;
using bc;
using LanroRen.Core.Interco;
using Envelope;
using Org.BouncyCastle.Crypto;

/// <summary>
/// Group attestation messages: the request naming the signing identity and carrying a key
/// bundle, and the status response carrying the issued attestation.
/// </summary>
public static class GroupAttestation
{
    private const string AttestationContext = "lormeto-group-attestation-v1";

    public static JsonObject CreateGroupMessage(string pairingId, string senderId, DateTimeOffset timestamp, string signingDid, byte[] bundle)
    {
        var body = PairingMessageBuilder.CreateTimestampedMessage(PairingMessageType.GroupAttestationRequest, pairingId, senderId, timestamp);
        body[Messages.X()] = signingDid;
        // Encoded as base64url without padding; CreateGroupResponse decodes it with
        // WireMessages.ReadBase64Field.
        body[Messages.aY()] = Base64Url.EncodeToString(bundle);
        return body;
    }

    /// <summary>
    /// Accepts only responses: the type passed is the response type, the counterpart of the request
    /// check in CreateGroupResponse.
    /// </summary>
    public static string GetGroupDigest(JsonObject message, string pairingId)
        => PairingMessageBuilder.ExtractPairingId(message, PairingMessageType.GroupAttestationResponse, pairingId);

    public static JsonObject CreateGroupResponse(JsonObject request, string pairingId, SessionPublicKey sessionKey, KeyConfiguration configuration,
        AsymmetricCipherKeyPair keyPair, string signerId, DateTimeOffset timestamp, AttestationOptions options = null)
    {
        string envelope = PairingMessageBuilder.ExtractPairingId(request, PairingMessageType.GroupAttestationRequest, pairingId);
        string signingDid = JsonNodeHelper.GetString(request, Messages.X());
        if (envelope is null || string.IsNullOrEmpty(signingDid))
            return null;

        byte[] sig = WireMessages.ReadBase64Field(request, Messages.aY());
        string driftWire = sig is not null ? IssueFromBundle(sig, signingDid, configuration, options, keyPair, signerId, timestamp) : null;
        return PairingMessageBuilder.CreateStatusMessage(PairingMessageType.GroupAttestationResponse, pairingId, envelope, timestamp, sessionKey,
            driftWire is null ? null : System.Text.Encoding.UTF8.GetBytes(driftWire), Messages.aZ());
    }

    private static string IssueFromBundle(byte[] bundle, string signingDid, KeyConfiguration configuration,
        AttestationOptions options, AsymmetricCipherKeyPair keyPair, string signerId, DateTimeOffset timestamp)
    {
        string point = KeyBundleReader.ReadPrivateText(bundle, configuration, options);
        // The text from the bundle is parsed only when present; if either step yields null,
        // issuance ends with null.
        var der = point is null ? null : KeyBundleReader.ReadFirstKey(point);
        if (der is null) return null;

        // The key is disposed once issuing returns, and also when it throws.
        using (der) return AttestationIssuer.IssueWithKey(signingDid, der, keyPair, signerId, timestamp);
    }
}
