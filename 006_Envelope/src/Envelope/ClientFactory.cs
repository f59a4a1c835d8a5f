using Microsoft.Extensions.Logging;
using Envelope;
using Attestation;
using A;
using LanroRen.Core;

namespace Envelope;

/// <summary>
/// Hands out fresh readers, writers and validators on every call and shares one key configuration
/// among them.
/// </summary>
public class ClientFactory : IClientFactory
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

    public ReaderFactory2 CreateReader()
    {
        return new EntryReader();
    }

    public IHeaderFormat CreateWriter()
    {
        return new HeaderFormat();
    }
    private KeyConfiguration _log;
    public KeyConfiguration GetOptions()
    {
        return _log;
    }

    public ValidatorFactory CreateValidator()
    {
        return new ZipSerializer();
    }
}
