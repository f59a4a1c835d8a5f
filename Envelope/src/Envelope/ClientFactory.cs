/*
 * Acts as an IKeyRing that returns the KeyConfiguration given at construction, and on every other
 * call a new KeyBytesProvider, HeaderFormat or ZipSerializer, so no cipher object is shared
 * between callers.
 */
using Microsoft.Extensions.Logging;
using Envelope;
using Attestation;
using Crypto;
using LanroRen.Core;

namespace Envelope;

public class ClientFactory : IKeyRing
{
    private readonly object _lock = new object();
    private readonly ILoggerFactory _loggerFactory;

    public ClientFactory(
        ILoggerFactory loggerFactory,
        KeyConfiguration log
        )
    {
        this._loggerFactory = loggerFactory;
        this._log = log;
    }

    public IKeyMaterial GetMaterial()
    {
        return new KeyBytesProvider();
    }

    public ISymmetricCipher GetSymmetricCipher()
    {
        return new HeaderFormat();
    }
    private KeyConfiguration _log;
    public KeyConfiguration GetRecipient()
    {
        return _log;
    }

    public IEnvelopeCipher GetEnvelopeCipher()
    {
        return new ZipSerializer();
    }
}
