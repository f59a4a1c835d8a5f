/*
 * Write-only stream that copies every write and flush onto two underlying streams, stream1 first
 * and then stream2. Reading, seeking, Length, Position and SetLength all throw
 * NotSupportedException. Synchronous writes run one after the other, so an exception from the
 * first stream keeps the second from receiving that buffer. Asynchronous writes start on both
 * streams before being awaited together. Disposal only calls the base Stream cleanup and leaves
 * both inner streams open, so the caller remains responsible for closing them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace AuthCallback
{
    public sealed class TeeStream : Stream
    {
        private readonly Stream _stream1;

        private readonly Stream _stream2;

        public TeeStream(Stream stream1, Stream stream2)
        {
            _stream1 = stream1;
            _stream2 = stream2;
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream1.Write(buffer, offset, count);
            _stream2.Write(buffer, offset, count);
        }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            _stream1.Write(buffer);
            _stream2.Write(buffer);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
        {
            // Both writes are started before either is awaited, so they may run at the same time.
            // Task.WhenAll finishes when both do and surfaces a failure from either one. For a
            // 10-byte buffer at offset 2, each stream receives the same 10 bytes.
            ReadOnlySpan<Task> tasks = [
                _stream1.WriteAsync(buffer, offset, count, cancellationToken),
                _stream2.WriteAsync(buffer, offset, count, cancellationToken)
            ];
            return Task.WhenAll(tasks);
        }

        public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, System.Threading.CancellationToken cancellationToken = default)
        {
            // AsTask turns each ValueTask into a Task so both can be passed to WhenAll. Each
            // ValueTask is consumed once this way.
            ReadOnlySpan<Task> tasks = [
                _stream1.WriteAsync(buffer, cancellationToken).AsTask(),
                _stream2.WriteAsync(buffer, cancellationToken).AsTask()
            ];
            await Task.WhenAll(tasks);
        }

        public override void Flush()
        {
            _stream1.Flush();
            _stream2.Flush();
        }

        public override async Task FlushAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The flushes run in sequence, not together. If the first flush fails, the second
            // stream is never flushed.
            await _stream1.FlushAsync(cancellationToken);
            await _stream2.FlushAsync(cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
