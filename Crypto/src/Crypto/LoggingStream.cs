/*
 * Wraps another stream and forwards each shown Stream member to it, first writing one console line
 * taken from StringTable. The line is printed before the inner call runs, so it appears even when
 * that call throws. The class is abstract, so a derived class must supply the concrete type and
 * pass the wrapped stream to the constructor.
 */
using System;
using System.IO;

namespace Crypto;

public abstract class LoggingStream : Stream
{
    /// <summary>
    /// Protected, so derived classes can reach the wrapped stream directly without producing log
    /// lines.
    /// </summary>
    protected Stream innerStream;

    public override bool CanRead
    {
        get
        {
            Console.WriteLine(Localization.StringTable.GetString13());
            return innerStream.CanRead;
        }
    }

    public override bool CanSeek
    {
        get
        {
            Console.WriteLine(Localization.StringTable.GetString14());
            return innerStream.CanSeek;
        }
    }

    public override bool CanWrite
    {
        get
        {
            Console.WriteLine(Localization.StringTable.GetString15());
            return innerStream.CanWrite;
        }
    }

    public override long Length
    {
        get
        {
            Console.WriteLine(Localization.StringTable.GetString16());
            return innerStream.Length;
        }
    }

    public override long Position
    {
        get
        {
            Console.WriteLine(Localization.StringTable.GetString17());
            return innerStream.Position;
        }
        set
        {
            Console.WriteLine(Localization.StringTable.GetString18());
            innerStream.Position = value;
        }
    }

    /// <summary>
    /// Stores the stream as given. Dispose is not overridden, so disposing this wrapper leaves the
    /// stored stream open.
    /// </summary>
    public LoggingStream(Stream stream)
    {
        innerStream = stream;
    }

    public override void Flush()
    {
        Console.WriteLine(Localization.StringTable.GetString19());
        innerStream.Flush();
    }

    /// <summary>
    /// Returns the inner stream's byte count unchanged, including 0 at end of stream.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        Console.WriteLine(Localization.StringTable.GetString20());
        return innerStream.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        Console.WriteLine(Localization.StringTable.GetString21());
        return innerStream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        Console.WriteLine(Localization.StringTable.GetString22());
        innerStream.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        Console.WriteLine(Localization.StringTable.GetString23());
        innerStream.Write(buffer, offset, count);
    }
}
