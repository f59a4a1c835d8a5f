/*
 * Signals through the ApimException hierarchy that consent was denied; carries only a message.
 */
namespace BrireBex.Core.Exceptions
{
    public class ApimConsentDeniedException : ApimException
    {
        public ApimConsentDeniedException(string message) : base(message)
        {
        }
    }
}
