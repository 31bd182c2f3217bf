using System;
using PrideZa.Core;

namespace PrideZa.Firefox
{
    /// <summary>
    /// An error that ends an add-on connection; the code is an HTTP-like status (408, 500).
    /// </summary>
    public class FirefoxException : PrideZaException
    {
        public FirefoxException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        public FirefoxException(string message, Exception innerException, int errorCode)
            : base(message, innerException, errorCode)
        {
        }
    }
}
