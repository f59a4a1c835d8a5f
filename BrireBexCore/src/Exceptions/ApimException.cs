/*
 * Common base, so catching ApimException also catches the consent, file-access and file-size
 * exceptions.
 */
using System;

namespace BrireBex.Core.Exceptions
{
    public class ApimException : Exception
    {

        public ApimException()
        {
        }
        public ApimException(string message) : base(message)
        { }
    }
}
