namespace EbookReader.Clases
{
    public interface ILibro
    {
        /// <summary>
        /// Returns the identifier under which this book's bookmarks are kept.
        /// </summary>
        string GetIdParaBookmark();
    }
}
