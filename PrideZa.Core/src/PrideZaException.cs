/*
 * Defines an exception that carries a numeric ErrorCode along with its message. The code stays 0
 * unless a constructor sets it, and the third constructor also keeps the inner exception.
 */
using System;

namespace PrideZa.Core
{
    public class PrideZaException : Exception
    {
        public int ErrorCode { get; set; }

        public PrideZaException(string message)
            : base(message)
        {
        }

        public PrideZaException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public PrideZaException(string message, Exception innerException, int errorCode)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
