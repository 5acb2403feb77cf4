namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer {
    using System;
    /// <summary>
    /// Shares its name with the EbookReader type, so qualify it when importing both.
    /// </summary>
    public class WcfException : System.Exception {
        public WcfException(string msg, System.Exception inner) : base(msg, inner) { }
    }
}
