namespace Crypto;

/// <summary>
/// State of a container's signed attestation: none stored, failed its checks, could not be
/// checked, signature valid, or signature valid and its signer trusted by the caller.
/// </summary>
public enum AttestationStatus
{
    Missing,
    Invalid,
    Unverified,
    Verified,
    Trusted
}
