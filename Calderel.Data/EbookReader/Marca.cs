/*
 * Mark for a book found by string identifier, with name, chapter and source index.
 */
namespace Calderel.Data.EbookReader
{
    public class Marca
    {
        public long IdMarca { get; set; }
        public string IdentificadorLibro { get; set; }
        public string Nombre { get; set; }
        public string Capitulo { get; set; }
        public long SourceIndex { get; set; }
    }
}
