/*
 * Exception for Daisy book errors that keeps, next to message and optional inner exception, an
 * optional node string fixed at construction.
 */
using System;

namespace Calderel.BookFormats.Daisy.Exceptions
{
    public class DaisyException : Exception
    {
        private string _nodoDaisy;

        public string NodoDaisy
        {
            get { return _nodoDaisy; }
            private set { _nodoDaisy = value; }
        }

        public DaisyException(string msg, string nodoDaisy = null, Exception inner = null)
            : base(msg, inner)
        {
            this.NodoDaisy = nodoDaisy;
        }
    }
}
