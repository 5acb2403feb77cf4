/*
 * Book state lookup row with its books; new instances start with an empty, non-null book set.
 */
using System.Collections.Generic;

namespace Calderel.Data.Calderel
{
    public class Estado
    {
        public Estado()
        {
            this.Libros = new HashSet<Libro>();
        }

        public long IdEstado { get; set; }
        public string Nombre { get; set; }
        public virtual ICollection<Libro> Libros { get; set; }
    }
}
