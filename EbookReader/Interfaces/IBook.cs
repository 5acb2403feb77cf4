/*
 * Declares a book contract whose one method returns a string.
 */
namespace Calderel.BookFormats.Interfaces
{
    public interface IBook
    {
        string GetIdParaBookmark();
    }
}
