/*
 * Language lookup row with its books; new instances start with an empty, non-null book set.
 */
using System.Collections.Generic;

namespace Calderel.Data.Calderel
{
    public class Idioma
    {
        public Idioma()
        {
            this.Libros = new HashSet<Libro>();
        }

        public long IdIdioma { get; set; }
        public string Nombre { get; set; }
        public virtual ICollection<Libro> Libros { get; set; }
    }
}
