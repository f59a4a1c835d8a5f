/*
 * Accepts every message: Validate returns true for any arguments, null included.
 */
namespace Envelope
{
    using Microsoft.Extensions.Logging;


    internal static class NoOpValidator
    {
        public static bool Validate(byte[] testMessageBytes, string testMessageString)
        {
            return true;

        }
    }
}
