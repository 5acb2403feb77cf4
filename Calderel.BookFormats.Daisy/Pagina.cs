namespace Calderel.BookFormats.Daisy
{
    /// <summary>
    /// Ties a page number to the clip where that page is heard, so playback can jump to a page.
    /// </summary>
    public class Pagina
    {
        /// <summary>
        /// Número de página
        /// </summary>
        private int _numPagina;

        /// <summary>
        /// Clip correspondiente a la página 
        /// </summary>
        private Clip _clip;

        /// <summary>
        ///  Número de página
        /// </summary>
        public int NumPagina
        {
            get { return _numPagina; }
            set { _numPagina = value; }
        }

        /// <summary>
        /// Clip correspondiente a la página 
        /// </summary>
        public Clip Clip
        {
            get 
            {
                return _clip; 
            }
            set { _clip = value; }
        }
    }
}
