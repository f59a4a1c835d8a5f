/*
 * Pairing block payload, with its public keys set only at initialization.
 */
using System;

namespace LanroRen.Core.Interco;

public sealed record PairingBlockContent(
	string SessionId,
	string Code,
	byte[] SigningCertificate,
	DateTimeOffset ExpiresAt)
{
	/// <summary>
	/// Not a positional parameter, so Deconstruct omits it, but record equality still compares it.
	/// </summary>
	public AccountPublicKeys Keys { get; init; }
}
