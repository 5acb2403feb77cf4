namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer {
    using System;
    /// <summary>
    /// Shares its name with the EbookReader type, so qualify it when importing both.
    /// </summary>
    [Serializable]
    public class WcfException : System.Exception {
        public WcfException(string msg, System.Exception inner) : base(msg, inner) { }

        /// <summary>
        /// Rebuilds the fault detail that a client receives.
        /// </summary>
        protected WcfException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
