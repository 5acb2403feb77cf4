/*
 * Book record joining a required state and format, an optional language and any number of
 * subjects, plus file, download, edition and reading details. The constructor gives an empty
 * subject set, so Materias is never null on a new book.
 */
using System;
using System.Collections.Generic;

namespace Calderel.Data.Calderel
{
    public class Libro
    {
        public Libro()
        {
            this.Materias = new HashSet<Materia>();
        }

        public long IdLibro { get; set; }
        public string Titulo { get; set; }
        public string Autor { get; set; }
        public long IdEstado { get; set; }
        public long IdFormato { get; set; }
        public string RutaFichero { get; set; }
        public string EnlaceDetalleDescarga { get; set; }
        /// <summary>
        /// Nullable, so a book may have no language, while IdEstado and IdFormato have no null
        /// case.
        /// </summary>
        public Nullable<long> IdIdioma { get; set; }
        public string Editorial { get; set; }
        public string Coleccion { get; set; }
        public string ISBNOrEAN { get; set; }
        public Nullable<long> NumEdicion { get; set; }
        public Nullable<System.DateTime> FechaEdicion { get; set; }
        public Nullable<System.DateTime> FechaDescarga { get; set; }
        public Nullable<long> NumEstrellas { get; set; }
        public Nullable<long> NumLecturas { get; set; }
        public string Sinopsis { get; set; }
        public Nullable<long> NumCds { get; set; }
        public Nullable<long> NumCd { get; set; }
        /// <summary>
        /// Not nullable, so a new book starts with zero retries.
        /// </summary>
        public long NumReintentos { get; set; }
        public Nullable<System.DateTime> FechaUltimoIntento { get; set; }
        public virtual Estado Estado { get; set; }
        public virtual Formato Formato { get; set; }
        public virtual Idioma Idioma { get; set; }
        public virtual ICollection<Materia> Materias { get; set; }
    }
}
