/*
 * Declares a two-way conversion between text and byte arrays, one method each way.
 */
namespace App.Providers;

public interface ITextByteCodec
{
    public byte[] EncodeText(string text);
    public string DecodeBytes(byte[] data);
}
