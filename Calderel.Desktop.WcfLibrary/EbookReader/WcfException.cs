namespace Calderel.Desktop.WcfLibrary.EbookReader {
    using System;
    [Serializable]
    public class WcfException : System.Exception {
        /// <summary>
        /// Passing inner to the base exposes the original error through InnerException.
        /// </summary>
        public WcfException(string msg, System.Exception inner) : base(msg, inner) { }

        /// <summary>
        /// Rebuilds the fault detail that a client receives.
        /// </summary>
        protected WcfException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
