/*
 * Public key material for an account, as four strings.
 */
namespace LanroRen.Core.Interco;

public sealed record AccountPublicKeys(
	string EncryptionKey,
	string KyberKey,
	string SigningCertificate,
	string Attestation);
