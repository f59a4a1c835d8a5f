/*
 * Hands out a new SecureRandom instance on every request, including through the IRandomSource
 * property.
 */
namespace Attestation;

using Crypto;
using Org.BouncyCastle.Security;

public class SecureRandomSource : IRandomSource
{
    public SecureRandom CreateRandom() { return new SecureRandom(); }

    SecureRandom IRandomSource.Random => CreateRandom();
}
