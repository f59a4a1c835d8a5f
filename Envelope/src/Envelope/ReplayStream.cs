using System.IO;
using Crypto;

namespace Envelope;

/// <summary>
/// Forward-only pass-through stream that records every byte read from the
/// source stream into an in-memory buffer. After <see cref="StartReplay"/>
/// the recorded bytes are returned again from position 0, followed by any
/// bytes not yet read from the source. Once replay has started, no new
/// bytes are recorded.
/// </summary>
internal sealed class ReplayStream : LoggingStream
{
    private readonly MemoryStream _capture = new();
    private bool _replaying = false;

    public ReplayStream(Stream inner)
        : base(inner)
    { }

    public override bool CanSeek => false;

    /// <summary>
    /// Rewinds the captured bytes; from now on reads come from the capture first and only then from
    /// the source, without recording.
    /// </summary>
    public void StartReplay()
    {
        _replaying = true;
        _capture.Position = 0;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // A single read never mixes replayed and live bytes; once the capture is drained, reads go
        // to the source.
        if (_replaying && _capture.Position < _capture.Length)
        {
            return _capture.Read(buffer, offset, count);
        }

        int n = innerStream.Read(buffer, offset, count);
        if (!_replaying)
        {
            _capture.Write(buffer, offset, n);
        }
        return n;
    }
}
