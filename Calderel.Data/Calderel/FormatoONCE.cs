/*
 * Format name keyed by a string id, with no link to books.
 */
namespace Calderel.Data.Calderel
{
    public class FormatoONCE
    {
        public string IdFormato { get; set; }
        public string Nombre { get; set; }
    }
}
