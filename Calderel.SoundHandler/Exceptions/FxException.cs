using System;

namespace Calderel.SoundHandler.Exceptions
{
    /// <summary>
    /// Excepción devuelta cuando no se inicializa el objeto FX.
    /// </summary>
    public class FxException : Exception
    {
        /// <summary>
        /// Inicializa la instancia de la clase.
        /// </summary>
        public FxException(String msg) : base(msg) { }
    }
}
