namespace Crypto;

/// <summary>
/// How the content entry of a container is encrypted: Cbc is the historical one-shot AES-GCM
/// layout (IV, ciphertext, tag), Streaming the chunked AES-GCM stream.
/// </summary>
public enum FormatKind
{
    Cbc,
    Streaming
}
