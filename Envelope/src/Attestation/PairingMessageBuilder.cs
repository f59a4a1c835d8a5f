using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Crypto;
using bc;
using LanroRen.Core.Interco;
using Envelope;
using Org.BouncyCastle.Crypto;

namespace Attestation;

/// <summary>
/// Builds and answers the request and key-result messages that travel over an established pairing
/// session.
/// </summary>
public static class PairingMessageBuilder
{
    /// <summary>The request message: each demand's ref with its recipients, under the request type.</summary>
    public static JsonObject CreateKeyDemand(string userId, string keyCommitment, DateTimeOffset expiresAt, IReadOnlyList<KeyDemand> demands)
    {
        JsonArray requests = [];

        foreach (KeyDemand demand in demands)
        {
            JsonArray recipients = [];

            foreach (KeyRecipient recipient in demand.Recipients)
            {
                recipients.Add(new JsonObject
                {
                    [Messages.az()] = recipient.Name,
                    [Messages.BA()] = Base64Url.EncodeToString(recipient.Data),
                });
            }

            requests.Add(new JsonObject
            {
                [Messages.Ba()] = demand.Ref,
                [Messages.k()] = recipients,
            });
        }

        // The request list is added after the envelope so that the envelope fields come first in
        // the message.
        JsonObject message = CreateTimestampedMessage(PairingMessageType.KeyRequest, userId, keyCommitment, expiresAt);
        message[Messages.BB()] = requests;
        return message;
    }

    /// <summary>The id a message of the given type carries, or null when it is not a well-formed message of that type for the session.</summary>
    public static string ExtractPairingId(JsonObject message, PairingMessageType type, string userId) =>
        !WireMessages.IsMessageOfType(message, type, Messages.Bb(), userId)
            ? null
            : JsonNodeHelper.GetString(message, Messages.BC());

    /// <summary>
    /// The signed answer to a request: one result per requested key, or null when the message is not a well-formed request for the session or carries no request list.
    /// </summary>
    public static JsonObject CreateKeyResults(JsonObject message, string userId, SessionPublicKey sessionPublicKey, KeyConfiguration configuration, AsymmetricCipherKeyPair pqKeyPair, DateTimeOffset expiresAt, AttestationOptions options = null)
    {
        // A null id means the message failed the type, version or user check, so nothing below
        // runs on it.
        string requestId = ExtractPairingId(message, PairingMessageType.KeyRequest, userId);
        JsonArray blocks;

        if (requestId != null)
        {
            // A valid request without a list of blocks gets no answer at all, rather than an empty
            // result list.
            if (message[Messages.BB()] is not JsonArray found)
                return null;

            blocks = found;
        }
        else
        {
            return null;
        }

        JsonArray results = [];

        foreach (JsonNode block in blocks)
        {
            // Results keep the order of the request blocks, one for each; a block that is not a
            // JSON object throws here.
            results.Add(CreateKeyResult(block.AsObject(), sessionPublicKey, configuration, options));
        }

        JsonObject paired = CreateTimestampedMessage(PairingMessageType.KeyResponse, userId, requestId, expiresAt);
        paired[Messages.Bc()] = results;

        // The whole result list is signed with the post-quantum key pair after it is complete.
        return JsonSigner.SignJson(paired, pqKeyPair);
    }

    /// <summary>The result for one requested key: its ref, the recipients' digests and, when a recipient key opens it, the key sealed for the session.</summary>
    private static JsonObject CreateKeyResult(
        JsonObject message, SessionPublicKey sessionPublicKey, KeyConfiguration configuration, AttestationOptions options = null)
    {
        List<KeyValuePair<string, byte[]>> recipients = ReadRecipients(message);
        JsonObject result = new()
        {
            [Messages.Ba()] = JsonNodeHelper.GetString(message, Messages.Ba()),
            [Messages.BD()] = Crypto.Attestation.BuildHashArray(recipients),
        };

        // A null commitment means none of the recipient keys could open the key, so only the
        // unavailable status goes back.
        byte[] keyCommitment = EntryFilter.DeriveWrappedKey(recipients, configuration, options);

        if (keyCommitment == null)
        {
            result[Messages.Bd()] = PairingMessages.WireName(KeyStatus.Denied);
            return result;
        }

        try
        {
            result[Messages.BE()] = Base64Url.EncodeToString(SessionKeyCrypto.DeriveSharedSecret(sessionPublicKey, keyCommitment));
        }
        finally
        {
            // The raw key is wiped even if deriving the shared secret throws; only the derived
            // output leaves this method.
            CryptographicOperations.ZeroMemory(keyCommitment);
        }

        // The ok status is set only after the sealed value has been written.
        result[Messages.Bd()] = PairingMessages.WireName(KeyStatus.Granted);
        return result;
    }

    /// <summary>The recipients on one block of a request, in the order they were sent.</summary>
    private static List<KeyValuePair<string, byte[]>> ReadRecipients(JsonObject block)
    {
        var recipients = new List<KeyValuePair<string, byte[]>>();

        // A block without a recipients array throws here; this is not turned into a null result.
        foreach (JsonNode node in block[Messages.k()]!.AsArray())
        {
            JsonObject recipient = node!.AsObject();
            recipients.Add(new(JsonNodeHelper.GetString(recipient, Messages.az()), WireMessages.ReadBase64Field(recipient, Messages.BA())));
        }

        return recipients;
    }

    /// <summary>A timestamped message with its payload sealed to the session key; a null payload gives the Denied status.</summary>
    internal static JsonObject CreateStatusMessage(
        PairingMessageType type, string sessionId, string requestId, DateTimeOffset now,
        SessionPublicKey sessionPublicKey, byte[] keyCommitment, string aad)
    {
        JsonObject message = CreateTimestampedMessage(type, sessionId, requestId, now);
        // The status and the presence of a payload both follow from the same null check, so they
        // cannot disagree.
        message[Messages.Bd()] = keyCommitment == null ? PairingMessages.WireName(KeyStatus.Denied) : PairingMessages.WireName(KeyStatus.Granted);

        if (keyCommitment != null)
        {
            // The associated data joins the caller's label with the session id, binding the
            // payload to both.
            SessionKeyCrypto.EncryptPayload(message, sessionPublicKey, keyCommitment, SessionKeyCrypto.EncodeUtf8Pair(aad, sessionId));
        }

        return message;
    }

    /// <summary>A protocol message with the given session id and message id.</summary>
    internal static JsonObject CreateTimestampedMessage(PairingMessageType type, string sessionId, string requestId, DateTimeOffset now)
    {
        // The session id goes under its own field rather than the default id field, so these
        // messages must be checked with the four-argument IsMessageOfType.
        JsonObject message = WireMessages.CreateMessage(type, Messages.Bb(), sessionId);
        message[Messages.BC()] = requestId;
        message[Messages.M()] = UtcDateFormatter.FormatUtc(now);
        return message;
    }
}
