using App.Providers;
using System.Text;

namespace App.Drives
{
    /// <summary>
    /// Converts a string to and from a UTF-8 byte array.
    /// </summary>
    public class ContactRepository : ITextByteCodec
    {
        /// <summary>
        /// Gets the string representation of the specified byte buffer.
        /// </summary>
        /// <param name="bytes">The byte array to convert to a string.</param>
        /// <returns>The deserialized string.</returns>
        public string DecodeBytes(byte[] bytes)
        {
            // Invalid byte sequences become U+FFFD instead of throwing, because Encoding.UTF8 uses
            // replacement fallback.
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Gets the byte representation of the specified string.
        /// </summary>
        /// <param name="value">The string value to convert to a byte array.</param>
        /// <returns>The serialized byte array.</returns>
        public byte[] EncodeText(string value)
        {
            // No byte order mark is written; "é" encodes to the two bytes C3 A9. A null value
            // throws ArgumentNullException.
            return Encoding.UTF8.GetBytes(value);
        }
    }
}
