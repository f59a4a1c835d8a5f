/*
 * Translates pairing message types and key statuses to their protocol string names and back.
 * WireName looks values up in fixed tables and throws KeyNotFoundException for a value with no
 * entry. TypeOf goes the other way and returns null for an unrecognised name.
 */
using System.Collections.Generic;

namespace LanroRen.Core.Interco;

public static class PairingMessages
{
	/// <summary>
	/// A const, so callers in other assemblies compile its value in.
	/// </summary>
	public const int Version = 1;

	private static readonly Dictionary<PairingMessageType, string> WireNames = new()
	{
		[PairingMessageType.Hello] = "pairing-hello",
		[PairingMessageType.SessionKey] = "pairing-session-key",
		[PairingMessageType.Block] = "pairing-block",
		[PairingMessageType.Confirmed] = "pairing-confirmed",
		[PairingMessageType.Paired] = "pairing-paired",
		[PairingMessageType.KeyRequest] = "key-request",
		[PairingMessageType.KeyResponse] = "key-response",
		[PairingMessageType.GroupAttestationRequest] = "group-attestation-request",
		[PairingMessageType.GroupAttestationResponse] = "group-attestation-response",
		[PairingMessageType.EpochAttestationRequest] = "epoch-attestation-request",
		[PairingMessageType.EpochAttestationResponse] = "epoch-attestation-response"
	};

	/// <summary>
	/// Only two statuses have names; any other KeyStatus value makes WireName throw.
	/// </summary>
	private static readonly Dictionary<KeyStatus, string> StatusNames = new()
	{
		[KeyStatus.Granted] = "ok",
		[KeyStatus.Denied] = "denied"
	};

	public static string WireName(PairingMessageType type) => WireNames[type];

	public static string WireName(KeyStatus status) => StatusNames[status];

	/// <summary>
	/// Linear scan over the eleven entries using ordinal, case-sensitive string comparison. The
	/// names are distinct, so at most one entry matches, and a null or unknown name gives null.
	/// </summary>
	public static PairingMessageType? TypeOf(string wireName)
	{
		foreach (var pair in WireNames)
			if (pair.Value == wireName)
				return pair.Key;
		return null;
	}
}
