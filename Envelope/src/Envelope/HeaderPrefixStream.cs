/*
 * Wraps a stream so that output begins with the UTF-8 header text, and input has that many bytes
 * skipped before any are returned. Each direction keeps its own one-time flag, so the header is
 * written before the first Write and skipped before the first Read, and never again.
 * EncryptedZipStream places it under its zip archive, so the header comes before all archive
 * bytes. Closing or disposing it also closes the inner stream.
 */
using System;
using System.IO;
using System.Text;

using bc;

namespace Envelope
{
    /// <summary>
    /// Writes the header text ahead of the first written bytes and skips it
    /// before the first read.
    /// </summary>
    public class HeaderPrefixStream : Stream
    {
        private bool headerWritten;
        private bool headerSkipped;
        private Stream inner;

        public HeaderPrefixStream(Stream inner)
        {
            this.inner = inner;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!headerWritten)
            {
                // The flag is set before the header is written, and even a zero-length first write
                // emits the header. The flush pushes the header out ahead of the payload.
                headerWritten = true;
                byte[] header = Encoding.UTF8.GetBytes(Messages.HeaderText());
                inner.Write(header, 0, header.Length);
                inner.Flush();
            }
            inner.Write(buffer, offset, count);
        }

        public override void Close()
        {
            inner.Close();
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!headerSkipped)
            {
                headerSkipped = true;
                byte[] header = Encoding.UTF8.GetBytes(Messages.HeaderText());
                byte[] skipped = new byte[header.Length];
                int total = 0;
                // Reads in a loop because one Read may return fewer bytes than asked. A stream
                // shorter than the header ends the loop early, and the skipped bytes are never
                // compared with the header text.
                while (total < header.Length)
                {
                    int read = inner.Read(skipped, total, header.Length - total);
                    if (read == 0)
                    {
                        break;
                    }
                    total += read;
                }
            }
            return inner.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
