/*
 * Holds a book's descriptive metadata and its ordered list of Disco objects, and derives chapter
 * counts and lookups from those discs. TotalCapitulos re-sums the discs' top-level chapters on
 * every read. NumTotalCapitulos instead takes the Num of the deepest last chapter of the last disc
 * and caches it, so it should be read only after the discs and chapters are loaded, or be set
 * explicitly. The chapter lookup and listing methods walk Discos in order and only see each disc's
 * top-level chapters. ToString builds a Spanish text summary from whichever fields are filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calderel.BookFormats.Daisy
{
    public class Libro
    {
        private string _titulo;
        private string _autor;
        private DateTime? _fechaCreacion;
        private string _formato;
        private string _idioma;
        private string _publicadoPor;
        private double? _duracion;
        private string _narrador;
        private string _edicion;
        private string _editorial;
        private int _numeroDiscos;
        private List<Disco> _discos;
        private string _identificador;
        private string _nombreIdentificador;
        /// <summary>
        /// Null means not yet computed; the NumTotalCapitulos getter fills it on first read, and
        /// the setter can replace or reset it.
        /// </summary>
        private Nullable<int> _numTotalCapitulos = null;

        public string Titulo
        {
            get { return _titulo; }
            set { _titulo = value; }
        }

        public string Autor
        {
            get { return _autor; }
            set { _autor = value; }
        }

        public DateTime? FechaCreacion
        {
            get { return _fechaCreacion; }
            set { _fechaCreacion = value; }
        }

        public string Formato
        {
            get { return _formato; }
            set { _formato = value; }
        }

        public string Idioma
        {
            get { return _idioma; }
            set { _idioma = value; }
        }

        public string PublicadoPor
        {
            get { return _publicadoPor; }
            set { _publicadoPor = value; }
        }

        public double? Duracion
        {
            get { return _duracion; }
            set { _duracion = value; }
        }

        public string Narrador
        {
            get { return _narrador; }
            set { _narrador = value; }
        }

        public string Edicion
        {
            get { return _edicion; }
            set { _edicion = value; }
        }

        public string Editorial
        {
            get { return _editorial; }
            set { _editorial = value; }
        }

        public int NumeroDiscos
        {
            get { return _numeroDiscos; }
            set { _numeroDiscos = value; }
        }

        public List<Disco> Discos
        {
            get { return _discos; }
            set { _discos = value; }
        }

        public int TotalCapitulos
        {
            get
            {
                // Counts only top-level chapters, since nested chapters are not summed; two discs
                // with 3 and 4 top-level chapters give 7.
                int total = 0;
                if (Discos == null || Discos.Count == 0)
                {
                    return 0;
                }
                foreach (Disco disco in Discos)
                {
                    total += disco.Capitulos.Count;
                }

                return total;
            }
        }

        public string Identificador
        {
            get { return _identificador; }
            set { _identificador = value; }
        }

        public string NombreIdentificador
        {
            get { return _nombreIdentificador; }
            set { _nombreIdentificador = value; }
        }

        public int NumTotalCapitulos
        {
            get {
                // Once cached, the value is returned as is, so discs or chapters added later are
                // not reflected unless the setter resets it to null.
                if (_numTotalCapitulos != null)
                {
                    return (int)_numTotalCapitulos;
                }

                Nullable<int> lastCapNum;
                Disco lastDisco = Discos == null ? null : Discos.LastOrDefault();
                if (lastDisco == null)
                {
                    lastCapNum = 0;
                }
                else
                {
                    Capitulo lastCap = lastDisco.Capitulos.LastOrDefault();
                    if (lastCap == null)
                    {
                        lastCapNum = 0;
                    }
                    else
                    {
                        // Descends through the last child at each level, because the last chapter
                        // in reading order is the deepest one. For example, a last top-level
                        // chapter whose last child has Num 12 and no children yields 12. The
                        // result equals a chapter count only if Num runs sequentially through the
                        // whole book.
                        while (lastCap.Capitulos != null && lastCap.Capitulos.Count > 0)
                        {
                            lastCap = lastCap.Capitulos.LastOrDefault();
                        }

                        lastCapNum = lastCap.Num;
                    }
                }

                // A zero from an empty book is cached too, and stays until the setter changes it.
                _numTotalCapitulos = lastCapNum;

                return (int)_numTotalCapitulos;
            }
            set { _numTotalCapitulos = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Titulo))
                sb.Append(("Título: " + Titulo + Environment.NewLine));

            if (!string.IsNullOrEmpty(Autor))
                sb.Append(("Autor: " + Autor + Environment.NewLine));

            if (!string.IsNullOrEmpty(Formato))
                sb.Append(("Formato: " + Formato + Environment.NewLine));

            if (NumeroDiscos > 0)
                sb.Append(("Número de cds del libro: " + NumeroDiscos.ToString() + "." + Environment.NewLine));
            
            if (!string.IsNullOrEmpty(Idioma))
                sb.Append(("Idioma: " + Idioma + Environment.NewLine));

            // Duracion is in seconds. Hours come from integer division rather than from the
            // TimeSpan, so durations of a day or more still show full hours. For example, 3725 s
            // gives "01" followed by ":02:05", and 90000 s gives "25:00:00".
            if (Duracion != null)
                sb.Append(("Duración: " + ((int)((double)Duracion / 3600)).ToString("00") + TimeSpan.FromSeconds((double)Duracion).ToString(@"\:mm\:ss") + Environment.NewLine));

            if (!string.IsNullOrEmpty(Narrador))
                sb.Append(("Narrador: " + Narrador + Environment.NewLine));

            if (FechaCreacion != null)
                sb.Append(("Creado el " + ((DateTime)FechaCreacion).ToString("dd/MM/yyyy") + Environment.NewLine));

            if (!string.IsNullOrEmpty(Edicion))
                sb.Append(("Edición: " + Edicion + Environment.NewLine));

            if (!string.IsNullOrEmpty(Editorial))
                sb.Append(("Editorial: " + Editorial + Environment.NewLine));

            if (!string.IsNullOrEmpty(PublicadoPor))
                sb.Append(("Publicado por: " + PublicadoPor + Environment.NewLine));

            if (sb.Length > 0)
                return sb.ToString();
            else
                return string.Empty;
        }


        /// <summary>
        /// Returns the first match in disc order using each disc's case-insensitive file comparison
        /// over top-level chapters only, or null when none matches. Expects Discos to be set.
        /// </summary>
        public Capitulo GetCapituloPorFichero(string fichero)
        {
            Capitulo capitulo;
            foreach(Disco d in Discos) 
            {
                capitulo = d.GetCapituloPorFichero(fichero); 
                if (capitulo != null)
                    return capitulo;
            }

            return null;
        }

        /// <summary>
        /// Builds a new list of each disc's top-level chapters in disc order, so nested chapters
        /// are not included and changing the list leaves the discs untouched.
        /// </summary>
        public List<Capitulo> GetTodosCapitulos()
        {
            List<Capitulo> todosCapitulos = new List<Capitulo>();
            foreach (Disco disco in Discos)
            {
                todosCapitulos.AddRange(disco.Capitulos);
            }

            return todosCapitulos;
        }
    }
}
