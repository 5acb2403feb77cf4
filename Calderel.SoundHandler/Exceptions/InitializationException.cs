using System;

namespace Calderel.SoundHandler.Exceptions
{
    /// <summary>
    /// Excepción devuelta cuando no se inicializa la librería de sonido.
    /// </summary>
    public class InitializationException : Exception
    {
        /// <summary>
        /// Carries the BASS error code, as text, from a failed BASS_Init call.
        /// </summary>
        public InitializationException(String msg) : base(msg) { }
    }
}
