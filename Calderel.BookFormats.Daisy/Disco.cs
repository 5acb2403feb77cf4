using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Calderel.BookFormats.Daisy
{
    /// <summary>
    /// One disc of the book. The constructor starts the four lists empty, so callers can add to
    /// them without null checks; the XML references are only stored here.
    /// </summary>
    public class Disco : IContenedorCapitulos
    {
        //numero de disco
        private int _numDisco;        
        //lista de los capítulos principales del disco
        private List<Capitulo> _capitulos;
        //lista de todos los capítulos del disco, incluyendo los anidados
        private List<Capitulo> _todosCapitulos;
        //lista de todos los clips del disco
        private List<Clip> _todosClips;
        //lista de las páginas del disco
        private List<Pagina> _paginas;
        //ruta de origen al directorio que contiene el disco
        private string _origen;
        //ruta en el fichero zip al directorio que contiene el disco
        private string _rutaEnZip;

        //Referencia a nameStructure para poder resolver XPath en los XML
        private XmlNamespaceManager _nManager;
        //Referencia a nodeDatosDaisy
        private XmlNode _nodeDatosDaisy;
        //Referencia a la clase del libro
        private Libro _libro;

        public int NumDisco
        {
            get { return _numDisco; }
            set { _numDisco = value; }
        }

        
        public List<Capitulo> Capitulos
        {
            get { return _capitulos; }
            set { _capitulos = value; }
        }

        public List<Capitulo> TodosCapitulos
        {
            get { return _todosCapitulos; }
            set { _todosCapitulos = value; }
        }

        public List<Clip> TodosClips
        {
            get { return _todosClips; }
            set { _todosClips = value; }
        }

        public List<Pagina> Paginas
        {
            get { return _paginas; }
            set { _paginas = value; }
        }

        public string Origen
        {
            get { return _origen; }
            set { _origen = value; }
        }

        public bool EsZip
        {
            get 
            {
                // Without an origin there is no way to tell the source type, so this throws
                // instead of guessing false.
                if (string.IsNullOrWhiteSpace(this.Origen))
                    throw new Exception("Imposible determinar el estados de \"EsZip\", pues \"Origen\" no está definido.");

                // Case-insensitive suffix test on the whole path, e.g. "C:\libros\obra.ZIP" gives
                // true; a folder path gives false.
                return this.Origen.ToLower().EndsWith(".zip"); 
            }
        }

        public string RutaEnZip
        {
            get { return _rutaEnZip; }
            set { _rutaEnZip = value; }
        }

        public XmlNamespaceManager NManager
        {
            get { return _nManager; }
            set { _nManager = value; }
        }

        public XmlNode NodoDatosDaisy
        {
            get { return _nodeDatosDaisy; }
            set { _nodeDatosDaisy = value; }
        }

        public Libro Libro
        {
            get
            {   return _libro; }
            set { _libro = value; }
        }

        public Capitulo GetCapituloPorFichero(string fichero)
        {
            Capitulo capitulo = this.Capitulos.Where(c => c.FicheroMp3.Equals(fichero, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            return capitulo;
        }

        /// <summary>
        /// Lists start empty, never null; NManager, NodoDatosDaisy, Libro and Origen stay null
        /// until assigned.
        /// </summary>
        public Disco()
        {
            this.Capitulos = new List<Capitulo>();
            this.TodosCapitulos = new List<Capitulo>();
            this.TodosClips = new List<Clip>();
            this.Paginas = new List<Pagina>();
        }
    }
}
