/*
 * Adds the name of the refused file; FileName can be set only through the constructor.
 */
namespace BrireBex.Core.Exceptions
{
    public class ApimFileAccessDeniedException : ApimException
    {
        public string FileName { get; private set; }

        public ApimFileAccessDeniedException(string message, string fileName) : base(message)
        {
            this.FileName = fileName;
        }
    }
}
