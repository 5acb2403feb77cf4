using System;

namespace EbookReader.Exceptions {
    /// <summary>
    /// Thrown when a bookmark operation finds no matching bookmark.
    /// </summary>
    public class BookmarkException : Exception {
        public BookmarkException(string msg) : base(msg) {
        }
    }
}
