/*
 * Language name keyed by a string id, with no link to books.
 */
namespace Calderel.Data.Calderel
{
    public class IdiomaONCE
    {
        public string IdIdioma { get; set; }
        public string Nombre { get; set; }
    }
}
