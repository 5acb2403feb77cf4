/*
 * Fixed integer ids for seven book states and two book formats.
 */
namespace Calderel.Data
{
    public class Constantes
    {
        public const int ID_ESTADO_EN_COLA = 1;
        public const int ID_ESTADO_DESCARGANDO = 2;
        public const int ID_ESTADO_DESCARGADO = 3;
        public const int ID_ESTADO_DETENIDO = 4;
        public const int ID_ESTADO_ERROR = 5;
        public const int ID_ESTADO_REINTENTANDO = 6;
        public const int ID_ESTADO_DESCOMPRIMIENDO = 7;

        /// <summary>
        /// Format ids, a separate range from the state ids above.
        /// </summary>
        public const int ID_FORMATO_DAISY = 1;
        public const int ID_FORMATO_TLO = 2;
    }
}
