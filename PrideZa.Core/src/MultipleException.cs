using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideZa.Core
{
    /// <summary>
    /// An exception class that can hold multiple exceptions.
    /// </summary>
    public class MultipleException : Exception
    {
        /// <summary>
        /// Indicates serious problems.
        /// </summary>
        public bool IsFatal { get; set; }

        public List<Exception> Exceptions { get; set; }

        /// <summary>
        /// List of messages associated with all Exceptions (use Exceptions instead).
        /// </summary>
        [Obsolete("Use Exceptions property instead")]
        public List<string> Errors
        {
            get { return Exceptions.Select(ex => ex.Message).ToList(); }
            private set { Exceptions.Add(new Exception()); }
        }

        public MultipleException()
            : base()
        {
            Exceptions = new List<Exception>();
            IsFatal = false;
        }

        /// <param name="exceptions">List of exceptions to encapslate.</param>
        public MultipleException(List<Exception> exceptions)
            : this()
        {
            Exceptions = exceptions;
        }
    }
}
