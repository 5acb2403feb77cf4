using System;
using Calderel.SoundHandler;
using System.Timers;
using System.IO;

namespace BribeRa
{
    /// <summary>
    /// Loops a progress sound once per second during long work, then plays a closing sound.
    /// </summary>
    public static class SoundProgress
    {
        static Calderel.SoundHandler.SoundPlayer _spProgreso;
        static Calderel.SoundHandler.SoundPlayer _spFinal;
        static bool _sonidosInicializados = false;


        /// <summary>
        /// Busca los recursos de sonido (En la carpeta "Sonidos")
        /// </summary>
        private static void InicializarSonido()
        {
            // Runs only once. If the files fail to load, both players stay null and later calls
            // play nothing.
            if (_sonidosInicializados) return;
            
            try
            {
                try
                {
                    _spProgreso = new Calderel.SoundHandler.SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sonidos", "OperacionBackgroundProgreso.wav"));
                    _spFinal = new Calderel.SoundHandler.SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sonidos", "OperacionBackgroundFinalizada.wav"));
                }
                catch (Exception)
                {
                    _spFinal = null;
                    _spProgreso = null;
                }
            }
            finally
            {
                // Set in finally, so a failed load is never retried.
                _sonidosInicializados = true;
            }
        }


        /// <summary>
        /// Arranca los sonidos, ideal para cuando empieza una operación que requiere tiempo
        /// </summary>
        public static void Start()
        {
            InicializarSonido();
            // Each Start makes a new timer; the one it replaces is stopped first, so Start twice
            // without Stop leaves a single timer playing.
            _tmr.Stop();
            _tmr = new Timer();
            _tmr.Interval = 1000;
            _tmr.Elapsed += new ElapsedEventHandler(_tmr_Elapsed);
            _tmr.Start();
            if (_spProgreso != null) _spProgreso.PlaySound();  
        }


        /// <summary>
        /// Detiente la reproducción del los sonidos
        /// </summary>
        public static void Stop(bool reproduceSonidoFin = true)
        {
            InicializarSonido();
            // Stop without Start stops the initial, never-started timer, so no exception is
            // thrown.
            _tmr.Stop();
            if (reproduceSonidoFin && _spFinal != null) _spFinal.PlaySound();
        }

        /// <summary>
        /// Temporizador de repeticion de sonidos (bucle)
        /// </summary>
        static System.Timers.Timer _tmr = new System.Timers.Timer();
        /// <summary>
        /// This runs on a thread-pool thread, not the UI thread.
        /// </summary>
        static void _tmr_Elapsed(object sender, ElapsedEventArgs e)
        {   
            //Repite sonidos de progreso
            if (_spProgreso != null)
            {
                // The sound rewinds to the start before each replay, so every tick plays it from
                // the beginning.
                _spProgreso.SoundPosition = 0;
                _spProgreso.PlaySound();
            }
        }





    }

}
