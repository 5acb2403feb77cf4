/*
 * Subject name keyed by a string id, with no tree or books.
 */
namespace Calderel.Data.Calderel
{
    public class MateriaONCE
    {
        public string IdMateria { get; set; }
        public string Nombre { get; set; }
    }
}
