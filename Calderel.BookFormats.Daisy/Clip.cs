/*
 * Describes an audio segment from Inicio to Fin in Fichero, tied to a chapter and a page. It
 * lazily computes where the segment starts, counted from the start of its disc. The value is
 * computed once and cached, so later changes to durations or clips are not reflected.
 */
using System.Linq;

namespace Calderel.BookFormats.Daisy
{
    public class Clip
    {
        private double _tiempoTranscurridoDesdeInicioLibro;
        private double _comienzo;
        private double _final;
        private string _fichero;
        private int _numClip;
        private string _idTexto;
        private Pagina _pagina;
        private Capitulo _capitulo;


        public double Inicio
        {
            get { return _comienzo; }
            set { _comienzo = value; }
        }

        public double Fin
        {
            get { return _final; }
            set { _final = value; }
        }

        public string Fichero
        {
            get { return _fichero; }
            set { _fichero = value; }
        }

        public int NumClip
        {
            get { return _numClip; }
            set { _numClip = value; }
        }

        public string IdTexto
        {
            get { return _idTexto; }
            set { _idTexto = value; }
        }

        public Pagina Pagina
        {
            get { return _pagina; }
            set { _pagina = value; }
        }

        public Capitulo Capitulo
        {
            get { return _capitulo; }
            set { _capitulo = value; }
        }

        public double TiempoTranscurridoDesdeInicioLibro
        {
            get
            {
                if (_tiempoTranscurridoDesdeInicioLibroInicializado == false)
                {
                    //Calculamos el tiempo desde el capítulo
                    Disco disco = Capitulo.Disco;

                    // Requires Capitulo and its Disco to be set, and Num to follow reading order.
                    // Example: chapters 1 and 2 lasting 30 and 45 give 75 for any clip in chapter
                    // 3.
                    _tiempoTranscurridoDesdeInicioLibro = disco.TodosCapitulos.Where((Capitulo icap) => icap.Num < this.Capitulo.Num).Sum((Capitulo icap) => icap.Duracion);

                    //Sumamos desde los clips del propio capítulo
                    _tiempoTranscurridoDesdeInicioLibro += this.Capitulo.Clips.Where((Clip icp) => icp.NumClip < this.NumClip).Sum((Clip icp) => icp.Fin - icp.Inicio);

                    // The lengths of the chapter's earlier clips (Fin minus Inicio for each lower
                    // NumClip) have been added. For example, 75 plus clips of 4 and 6 gives 85.
                    // The flag then freezes that value.
                    _tiempoTranscurridoDesdeInicioLibroInicializado = true;
                }

                return _tiempoTranscurridoDesdeInicioLibro;
            }
        }

        /// <summary>
        /// Stays false until the first read of TiempoTranscurridoDesdeInicioLibro.
        /// </summary>
        private bool _tiempoTranscurridoDesdeInicioLibroInicializado = false;

    }
}
