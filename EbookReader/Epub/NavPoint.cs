/*
 * Holds one table-of-contents entry that Epub's LeeNavPoints builds from an NCX navPoint; every
 * value is fixed by the constructor because each setter is private.
 */
using System.Collections.Generic;

namespace Calderel.BookFormats.Epub
{
    /// <summary>
    /// Punto del índice (navPoint del NCX); Children son los puntos anidados.
    /// </summary>
    public class NavPoint
    {
        public string ID { get; private set; }
        public string Title { get; private set; }
        public string Source { get; private set; }
        public int PlayOrder { get; private set; }
        /// <summary>
        /// Same ContentData object that Epub.Content holds for the src path without its fragment,
        /// or null when no spine file matched; PlayOrder is 0 when playOrder is missing or not an
        /// integer.
        /// </summary>
        public ContentData ContentData { get; private set; }
        public List<NavPoint> Children { get; private set; }

        public NavPoint(string id, string title, string source, int playOrder, ContentData contentData, List<NavPoint> children)
        {
            ID = id;
            Title = title;
            Source = source;
            PlayOrder = playOrder;
            ContentData = contentData;
            Children = children;
        }
    }
}
