using System;

namespace Calderel.SoundHandler.Exceptions
{
    /// <summary>
    /// Excepción devuelta cuando el sonido está asociado a un Stream.
    /// </summary>
    public class StreamException : Exception
    {
        /// <summary>
        /// Inicializa la instancia de la excepción.
        /// </summary>
        public StreamException(String msg) : base(msg) { }
    }
}
