/*
 * Load failure that carries an optional Html payload alongside the message.
 */
using System;

namespace EbookReader.Exceptions {
    public class EbookLoadException : Exception {
        public string Html { get; private set; }

        public EbookLoadException(string msg, string html = null) : base(msg) {
            Html = html;
        }
    }
}
