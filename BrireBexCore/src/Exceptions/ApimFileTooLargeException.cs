/*
 * Signals through the ApimException hierarchy that a file is too large; carries only a message.
 */
namespace BrireBex.Core.Exceptions
{
    public class ApimFileTooLargeException : ApimException
    {
        public ApimFileTooLargeException(string message) : base(message)
        {

        }
    }
}
