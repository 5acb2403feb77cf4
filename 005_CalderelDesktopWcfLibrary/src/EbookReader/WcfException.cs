namespace Calderel.Desktop.WcfLibrary.EbookReader {
    using System;
    public class WcfException : System.Exception {
        /// <summary>
        /// Passing inner to the base exposes the original error through InnerException.
        /// </summary>
        public WcfException(string msg, System.Exception inner) : base(msg, inner) { }
    }
}
