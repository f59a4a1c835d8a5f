/*
 * Signals through the ApimException hierarchy that consent is required; carries only a message.
 */
namespace BrireBex.Core.Exceptions
{
    public class ApimConsentRequiredException : ApimException
    {
        public ApimConsentRequiredException(string message) : base(message)
        {

        }
    }
}
