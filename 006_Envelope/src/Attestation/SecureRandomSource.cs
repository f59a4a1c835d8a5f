namespace Attestation;

using A;
using Org.BouncyCastle.Security;

/// <summary>
/// Each call returns a new BouncyCastle SecureRandom, so callers share no generator state.
/// </summary>
public class SecureRandomSource : RandomSourceBase
{
    public SecureRandom CreateRandom() { return new SecureRandom(); }
}
