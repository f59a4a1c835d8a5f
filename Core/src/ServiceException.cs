/*
 * Carries two integer codes beside the message: a status code returned by ErrorCode() and a
 * sub-code returned by SubCode. Each constructor sets either, both or neither, and a code that is
 * not passed stays 0. ToString puts both codes and the message, each formatted into a resource
 * template, ahead of the base exception text.
 */
using System;

namespace Core
{
    public class ServiceException : Exception
    {
        /// <summary>
        /// Returned by ErrorCode(); stays 0 unless the constructor used takes a statusCode
        /// argument.
        /// </summary>
        private readonly int statusCode;

        /// <summary>
        /// Exposed through SubCode; stays 0 unless the constructor used takes a sabreError
        /// argument.
        /// </summary>
        private readonly int sabreError;

        public int SubCode
        {
            get { return this.sabreError; }
        }

        public ServiceException()
        {
            
        }

        public ServiceException(string message)
            : base(message)
        {
            
        }

        public ServiceException(string message, int sabreError)
            : base(message)
        {
            this.sabreError = sabreError;
        }

        public ServiceException(string message, Exception inner)
            : base(message, inner)
        {
            
        }

        public ServiceException(int statusCode, string message, Exception inner)
            : base(message, inner)
        {
            this.statusCode = statusCode;
        }

        public ServiceException(int statusCode, string message)
            : base(message)
        {
            this.statusCode = statusCode;
        }

        /// <summary>
        /// The only constructor that sets both codes; it passes no inner exception, so
        /// InnerException is null.
        /// </summary>
        public ServiceException(int statusCode, string message, int sabreError)
            : base(message)
        {
            this.statusCode = statusCode;
            this.sabreError = sabreError;
        }

        protected ServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public int ErrorCode()
        {
            return this.statusCode;
        }

        public override string ToString()
        {
			// Builds four lines: the status code, the sub-code and the message, each in its own
			// resource template, then the base text with type, message and stack trace.
			return string.Format(Properties.Resources.CONFLICT_STATUS, this.ErrorCode()) + Environment.NewLine +
				string.Format(Properties.Resources.SABRE_ERROR_CONFLICT, this.SubCode) + Environment.NewLine +
				string.Format(Properties.Resources.MESSAGE, this.Message) +
					Environment.NewLine +
					base.ToString();
        }
    }
}
