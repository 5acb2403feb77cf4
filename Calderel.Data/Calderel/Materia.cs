/*
 * Subject tree node with an optional parent, child subjects and linked books.
 */
using System;
using System.Collections.Generic;

namespace Calderel.Data.Calderel
{
    public class Materia
    {
        public Materia()
        {
            this.MateriasHijas = new HashSet<Materia>();
            this.Libros = new HashSet<Libro>();
        }

        public long IdMateria { get; set; }
        public long Nivel { get; set; }
        public string Nombre { get; set; }
        public Nullable<long> IdMateriaPadre { get; set; }
        public virtual ICollection<Materia> MateriasHijas { get; set; }
        public virtual Materia MateriaPadre { get; set; }
        public virtual ICollection<Libro> Libros { get; set; }
        /// <summary>
        /// Joins names from this subject upward with |, after removing any | from each name. It
        /// stops before a null parent or one with Nivel 1 or less, and the starting subject is
        /// always included. Example: Novela (3) under Ficción (2) under Libros (1) gives
        /// Novela|Ficción.
        /// </summary>
        public string NombreUnico
        {
            get
            {
                Materia materia = this;
                string nombre = "";
                do
                {
                    nombre += (nombre.Length > 0 ? "|" : "") + materia.Nombre.Replace("|", "");
                    materia = materia.MateriaPadre;
                }
                while (materia != null && materia.Nivel > 1);
                return nombre;
            }
        }
    }
}
