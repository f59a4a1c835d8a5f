/*
 * Builds and answers epoch attestation requests. A request carries a base64url payload and an
 * optional JSON object under Messages.m(). The responder builds an unwrapper from its key pair,
 * its signer and that object, opens the payload as an archive and decrypts it, then returns the
 * result in a status message. A missing payload, a non-object value under Messages.m() or a failed
 * decryption leaves the message without content; a failed pairing check returns null.
 */
namespace Attestation;

using System;
using System.Buffers.Text;
using System.IO;
using System.Text.Json.Nodes;
using Crypto;
using bc;
using LanroRen.Core.Interco;
using Envelope;
using Org.BouncyCastle.Crypto;

/// <summary>
/// Epoch attestation messages: the request carrying an encrypted blob and the status
/// response built from it.
/// </summary>
public static class PairingAttestation
{
    private const string AttestationContext = "lormeto-epoch-attestation-v1";

    public static JsonObject CreateEpochMessage(string pairingId, string senderId, DateTimeOffset timestamp, byte[] payload, JsonObject drift)
    {
        var body = PairingMessageBuilder.CreateTimestampedMessage(PairingMessageType.EpochAttestationRequest, pairingId, senderId, timestamp);
        body[Messages.aY()] = Base64Url.EncodeToString(payload);
        // A deep copy is needed because a JsonNode can belong to only one parent; it also keeps
        // the caller's object separate, and null stays null.
        body[Messages.m()] = drift?.DeepClone();
        return body;
    }

    public static string GetEpochDigest(JsonObject message, string pairingId)
        => PairingMessageBuilder.ExtractPairingId(message, PairingMessageType.EpochAttestationResponse, pairingId);

    public static JsonObject CreateEpochResponse(JsonObject request, string pairingId, SessionPublicKey sessionKey, KeyConfiguration configuration,
        AsymmetricCipherKeyPair keyPair, string signerId, DateTimeOffset timestamp, AttestationOptions options = null)
    {
        var envelope = PairingMessageBuilder.ExtractPairingId(request, PairingMessageType.EpochAttestationRequest, pairingId);
        if (envelope is null) return null;

        byte[] sig = WireMessages.ReadBase64Field(request, Messages.aY());
        var driftNode = request[Messages.m()];
        var unwrapper = CertificateBundle.Create(keyPair, signerId,
            (driftNode as JsonObject)?.DeepClone().AsObject(), timestamp);

        byte[] driftWire = null;
        // A value under Messages.m() that is present but not an object blocks decryption, while an
        // absent one is allowed.
        if (sig is not null && unwrapper is not null &&
            (driftNode is null || driftNode is JsonObject))
        {
            try
            {
                using var msDer = new MemoryStream(sig, false);
                using var custody = ArchiveReader.Create(msDer, configuration, options);
                // Only DecryptionException is caught below; other exceptions from reading the
                // archive propagate to the caller.
                driftWire = custody.Decrypt(unwrapper);
            }
            // An unreadable blob leaves the response without the decrypted content.
            catch (DecryptionException) { }
        }

        return PairingMessageBuilder.CreateStatusMessage(PairingMessageType.EpochAttestationResponse, pairingId, envelope, timestamp, sessionKey, driftWire, Messages.ay());
    }
}
