using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Calderel.SoundHandler
{
    /// <summary>
    /// Ofrece la posibilidad de reproducir un flujo o un fichero de sonido.
    /// </summary>
    public class SoundPlayer : IDisposable
    {
        /// <summary>
        /// Enumera los orígenes de sonido.
        /// </summary>
        public enum SoundSources
        {
            /// <summary>
            /// El sonido procede de un fichero.
            /// </summary>
            File,
            /// <summary>
            /// El sonido procede de un flujo.
            /// </summary>
            Stream
        }

        /// <summary>
        /// Enumera los estados actuales del sonido.
        /// </summary>
        public enum SoundStates
        {
            /// <summary>
            /// El sonido está parado o no está activo.
            /// </summary>
            Stopped,
            /// <summary>
            /// El sonido está sonando.
            /// </summary>
            Playing,
            /// <summary>
            /// El sonido se ha pausado.
            /// </summary>
            Paused
        }

        #region Variables
        /// <summary>
        /// Indica si se ha inicializado la librería de sonido antes.
        /// </summary>
        static bool _spInitialized = false;
        /// <summary>
        /// Kept in a field so the delegate handed to native code as the end sync is not collected
        /// by the garbage collector while the channel lives.
        /// </summary>
        SYNCPROC scFinalizar;
        /// <summary>
        /// Set by the end sync and cleared by PlaySound; while set, Stop skips BASS_ChannelStop
        /// and SoundState reports Stopped.
        /// </summary>
        bool _sonidoFinalizado;
        /// <summary>
        /// Held in a field for the same reason as scFinalizar: BASS calls these delegates for as
        /// long as the user stream exists.
        /// </summary>
        BASS_FILEPROCS customStream;
        int soundTempo = 0;
        #endregion

        #region Propiedades
        /// <summary>
        /// Obtiene el origen del sonido.
        /// </summary>
        public SoundSources SoundSource { get; private set; }

        /// <summary>
        /// Obtiene el flujo desde el que se reproduce el sonido (si aplicable).
        /// </summary>
        public Stream StreamSource { get; private set; }

        /// <summary>
        /// Obtiene el nombre de fichero seleccionado.
        /// </summary>
        public String FileSource { get; private set; }
        #endregion

        #region Campos
        /// <summary>
        /// The three handles form a chain: soundChannel decodes the source, soundChannelReversible
        /// reads from it, and soundChannelWithTempo reads from that and is the only one played.
        /// Zero means no handle.
        /// </summary>
        int soundChannel = 0;
        int soundChannelWithTempo = 0;
        int soundChannelReversible = 0;
        #endregion

        #region Constructores
        /// <summary>
        /// Inicializa la instancia de la clase para el flujo dado.
        /// </summary>
        /// <param name="str"></param>
        public SoundPlayer(Stream str)
        {
            this.SoundSource = SoundSources.Stream;
            this.StreamSource = str;

            // The static flag makes registration and BASS_Init run once per process. A
            // BASS_ERROR_ALREADY result counts as success, because another part of the process may
            // have initialised the device already.
            if (!_spInitialized)
            {
                BassNet.Registration("registration@example.com", "YOUR_REGISTRATION_KEY");
                // Device -1 selects the default output device, at 44100 Hz.
                if (!Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero, Guid.Empty))
                {
                    if (Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
                        throw new Exceptions.InitializationException(Bass.BASS_ErrorGetCode().ToString());
                }
                _spInitialized = true;
            }

            // Called only after the source properties are set, because GetChannels reads
            // SoundSource, FileSource and StreamSource.
            GetChannels();
        }

        /// <summary>
        /// Inicializa la instancia de la clase para el fichero dado.
        /// </summary>
        /// <param name="fileName"></param>
        public SoundPlayer(String fileName)
        {
            this.SoundSource = SoundSources.File;
            this.FileSource = fileName;

            if (!_spInitialized)
            {
                BassNet.Registration("registration@example.com", "YOUR_REGISTRATION_KEY");
                if (!Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero, Guid.Empty))
                {
                    if (Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
                        throw new Exceptions.InitializationException(Bass.BASS_ErrorGetCode().ToString());
                }
                _spInitialized = true;
            }

            GetChannels();
        }

        /// <summary>
        /// Builds the channel chain for the current source and throws if any link fails. Every link
        /// except the tempo channel is created as decode-only, so only the tempo channel can be
        /// played.
        /// </summary>
        private void GetChannels()
        {
            BASSFlag bassFlag = BASSFlag.BASS_DEFAULT;
            if (this.SoundSource == SoundSources.File)
            {
                if (!File.Exists(this.FileSource))
                    throw new FileNotFoundException(String.Format("No se encontró el fichero de sonido '{0}'.", this.FileSource));

                // Prescan gives an exact length and exact seeking, which reversed playback and
                // SoundDuration depend on. BASS_STREAM_DECODE is required because the FX channels
                // pull data from this one.
                bassFlag = BASSFlag.BASS_STREAM_PRESCAN | BASSFlag.BASS_STREAM_DECODE;
                this.soundChannel = Bass.BASS_StreamCreateFile(this.FileSource, 0, 0, bassFlag);
            }
            else
            {
                // Without buffering, BASS reads the .NET stream through these callbacks, so the
                // stream must stay open and seekable for the life of the channel.
                customStream = new BASS_FILEPROCS(
                    MyFileProcUserClose,
                    MyFileProcUserLength,
                    MyFileProcUserRead,
                    MyFileProcUserSeek);

                this.soundChannel = Bass.BASS_StreamCreateFileUser(
                    BASSStreamSystem.STREAMFILE_NOBUFFER,
                    BASSFlag.BASS_STREAM_PRESCAN | BASSFlag.BASS_STREAM_DECODE,
                    customStream,
                    IntPtr.Zero);
            }

            // A file or stream that BASS cannot open gives no handle.
            if (this.soundChannel == 0)
                throw new Exceptions.StreamException(Bass.BASS_ErrorGetCode().ToString());

            // The 2.0f is the size, in seconds, of the decode blocks read when going backwards.
            this.soundChannelReversible = BassFx.BASS_FX_ReverseCreate(this.soundChannel, 2.0f, BASSFlag.BASS_STREAM_DECODE);

            if (this.soundChannelReversible == 0)
                throw new Exceptions.FxException(Bass.BASS_ErrorGetCode().ToString());

            // The tempo channel wraps the reverse channel, so both tempo and direction apply to
            // what is played.
            this.soundChannelWithTempo = BassFx.BASS_FX_TempoCreate(this.soundChannelReversible, BASSFlag.BASS_DEFAULT);
            if (this.soundChannelWithTempo == 0)
                throw new Exceptions.FxException(Bass.BASS_ErrorGetCode().ToString());

                // Starts in forward direction (1). Reverse and SoundIsReversed rely on the value
                // being exactly 1 or -1.
                Bass.BASS_ChannelSetAttribute(soundChannelReversible, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, 1.0f);

            // Evento Fin de la pista
            scFinalizar = new SYNCPROC(PistaFinaliza);
            // The sync is attached to the played channel. Because it uses MIXTIME, PistaFinaliza
            // runs on a BASS thread rather than the caller's thread, and so does the SoundFinished
            // handler.
            Bass.BASS_ChannelSetSync(
                soundChannelWithTempo,
                BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END,
                0,
                scFinalizar,
                IntPtr.Zero);
        }

        /// <summary>
        /// BASS calls this when the stream is freed, so the caller's stream is closed once the
        /// channels are released.
        /// </summary>
        private void MyFileProcUserClose(IntPtr user)
        {
            if (this.StreamSource == null)
                return;

            this.StreamSource.Close();
        }

        private long MyFileProcUserLength(IntPtr user)
        {
            if (this.StreamSource == null)
                return 0;

            return this.StreamSource.Length;
        }

        private int MyFileProcUserRead(IntPtr buffer, int length, IntPtr user)
        {
            if (this.StreamSource == null)
                return 0;
            try
            {
                // A new managed buffer is allocated for every read. Only numRead bytes are copied
                // into the native buffer, and a return of 0 tells BASS the end has been reached.
                byte[] tempBuffer = new byte[length];
                var numRead = this.StreamSource.Read(tempBuffer, 0, length);

                System.Runtime.InteropServices.Marshal.Copy(tempBuffer, 0, buffer, numRead);

                return numRead;
            }
            catch
            {
                // Any exception from the stream is reported to BASS as end of data instead of
                // crossing into native code.
                return 0;
            }
        }

        private bool MyFileProcUserSeek(long offset, IntPtr user)
        {
            if (this.StreamSource == null)
                return false;
            try
            {
                // Offsets from BASS are always absolute, measured from the start of the stream.
                this.StreamSource.Seek(offset, SeekOrigin.Begin);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Marks the end before raising the event, so that a handler reading SoundState already
        /// sees Stopped.
        /// </summary>
        private void PistaFinaliza(Int32 handle, Int32 channel, Int32 data, IntPtr user)
        {
            this._sonidoFinalizado = true;

            if (this.SoundFinished != null)
                this.SoundFinished(this, EventArgs.Empty);
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Evento generado cuando la pista ha finalizado.
        /// </summary>
        public event EventHandler SoundFinished;

        /// <summary>
        /// Evento generado cuando la pista empieza a reproducirse.
        /// </summary>
        public event EventHandler SoundPlaying;

        /// <summary>
        /// Evento generado cuando la pista se pone en pausa.
        /// </summary>
        public event EventHandler SoundPaused;

        /// <summary>
        /// Evento generado cuando la pista se para.
        /// </summary>
        /// <remarks>Este evento NO se dispara cuando la pista ha finalizado.</remarks>
        public event EventHandler SoundStoped;
        #endregion

        #region Métodos
        /// <summary>
        /// Reproduce el sonido.
        /// </summary>
        public void PlaySound()
        {
            if (this.soundChannelWithTempo == 0) return;

            // Applies the stored tempo again before every play. For example, SoundTempo = 20 plays
            // 20% faster.
            Bass.BASS_ChannelSetAttribute(this.soundChannelWithTempo, BASSAttribute.BASS_ATTRIB_TEMPO, this.SoundTempo);
            Bass.BASS_ChannelPlay(this.soundChannelWithTempo, false);
            // The flag is cleared after the play call, so a play that ends at once, with its end
            // sync firing first, may still show as not finished.
            this._sonidoFinalizado = false;

            if (this.SoundPlaying != null)
                this.SoundPlaying(this, EventArgs.Empty);
        }
        /// <summary>
        /// Pone el sonido en pausa.
        /// </summary>
        public void Pause()
        {
            if (this.soundChannelWithTempo == 0) return;

            Bass.BASS_ChannelPause(this.soundChannelWithTempo);

            if (this.SoundPaused != null)
                this.SoundPaused(this, EventArgs.Empty);
        }
        /// <summary>
        /// Para el sonido.
        /// </summary>
        public void Stop()
        {
            if (this.soundChannelWithTempo == 0) return;
            // Skipped once the track has ended, but SoundStoped is still raised.
            if (!this._sonidoFinalizado) Bass.BASS_ChannelStop(this.soundChannelWithTempo);

            if (this.SoundStoped != null)
                this.SoundStoped(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reproduce la pista al revés.
        /// </summary>
        public void Reverse()
        {
            float reverseDirections = 0.0f;
            if (!Bass.BASS_ChannelGetAttribute(this.soundChannelReversible, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, ref reverseDirections))
                throw new Exceptions.FxException("Imposible obtener el atributo BASSAttribute.BASS_ATTRIB_REVERSE_DIR.");

            // Flips between 1 and -1. Any other value read back is treated as reversed and becomes
            // 1.
            if (reverseDirections == 1.0f)
                Bass.BASS_ChannelSetAttribute(this.soundChannelReversible, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, -1.0f);
            else
                Bass.BASS_ChannelSetAttribute(this.soundChannelReversible, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, 1.0f);
        }

        /// <summary>
        /// Obtiene y establece la posición de la pista.
        /// </summary>
        public double SoundPosition
        {
            get
            {
                if (this.soundChannelWithTempo != 0)
                    return Bass.BASS_ChannelBytes2Seconds(this.soundChannelWithTempo, Bass.BASS_ChannelGetPosition(this.soundChannelWithTempo));
                else
                    return 0.0;
            }
            set
            {
                double total = Bass.BASS_ChannelBytes2Seconds(this.soundChannelWithTempo, Bass.BASS_ChannelGetLength(this.soundChannelWithTempo));
                // Seeking to or past the end stops playback instead of seeking. For example, with
                // a total of 10.0 s, a value of 10.0 calls Stop.
                if (total <= value)
                    this.Stop();
                else
                    Bass.BASS_ChannelSetPosition(this.soundChannelWithTempo, value);
            }
        }

        /// <summary>
        /// Obtiene o establece el volúmen de sonido para el canal.
        /// </summary>
        public int Volume
        {
            get
            {
                float getVolume = 0.0f;
                if (!Bass.BASS_ChannelGetAttribute(soundChannelWithTempo, BASSAttribute.BASS_ATTRIB_VOL, ref getVolume))
                    throw new Exceptions.StreamException("Imposible obtener el volúmen del canal." + Bass.BASS_ErrorGetCode().ToString());
                // BASS volume runs from 0 to 1 and is exposed as a percentage. For example, 0.75
                // becomes 75.
                return Convert.ToInt32(getVolume * 100);
            }
            set
            {
                // For example, 50 becomes 0.5. The value is not clamped.
                float vol = value / 100f;
                Bass.BASS_ChannelSetAttribute(soundChannelWithTempo, BASSAttribute.BASS_ATTRIB_VOL, vol);
            }
        }

        /// <summary>
        /// Indica el tempo de la pista.
        /// </summary>
        [DefaultValue(0)]
        public int SoundTempo
        {
            get
            {
                return this.soundTempo;
            }
            set
            {
                // The value is stored even before a channel exists, and PlaySound applies it
                // again.
                this.soundTempo = value;
                if (this.soundChannelWithTempo == 0) return;
                Bass.BASS_ChannelSetAttribute(this.soundChannelWithTempo, BASSAttribute.BASS_ATTRIB_TEMPO, this.soundTempo);
            }
        }

        /// <summary>
        /// Obtiene la duración del sonido.
        /// </summary>
        public double SoundDuration
        {
            get
            {
                if (this.soundChannelWithTempo == 0) return 0.0;

                return Bass.BASS_ChannelBytes2Seconds(
                    this.soundChannelWithTempo,
                    Bass.BASS_ChannelGetLength(this.soundChannelWithTempo));
            }
        }

        /// <summary>
        /// Obtiene el estado del sonido.
        /// </summary>
        public SoundStates SoundState
        {
            get
            {
                if (this._sonidoFinalizado)
                    return SoundStates.Stopped;

                // A stalled channel is reported as Stopped, the same as an inactive one.
                switch (Bass.BASS_ChannelIsActive(this.soundChannelWithTempo))
                {
                    case BASSActive.BASS_ACTIVE_PAUSED:
                        return SoundStates.Paused;
                    case BASSActive.BASS_ACTIVE_PLAYING:
                        return SoundStates.Playing;
                    case BASSActive.BASS_ACTIVE_STALLED:
                        return SoundStates.Stopped;
                }
                return SoundStates.Stopped;
            }
        }

        /// <summary>
        /// Indica si el sonido se reproduce en el sentido contrario.
        /// </summary>
        public bool SoundIsReversed
        {
            get
            {
                float reverseDirections = 0.0f;
                if (!Bass.BASS_ChannelGetAttribute(soundChannelReversible, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, ref reverseDirections))
                    throw new Exceptions.FxException("Imposible obtener el atributo BASSAttribute.BASS_ATTRIB_REVERSE_DIR. " + Bass.BASS_ErrorGetCode().ToString());
                return (reverseDirections == -1.0f);
            }
        }
        #endregion

        #region Interfaz IDisposable

        /// <summary>
        /// libera todos los recursos usados.
        /// </summary>
        public void Dispose()
        {
            // The handles are freed in reverse order of creation, from the outer tempo channel
            // back to the source, also once the track has ended.
            if (this.soundChannelWithTempo != 0)
            {
                Bass.BASS_StreamFree(this.soundChannelWithTempo);
            }
            if (this.soundChannelReversible != 0)
            {
                Bass.BASS_StreamFree(this.soundChannelReversible);
            }
            if (this.soundChannel != 0)
            {
                Bass.BASS_StreamFree(this.soundChannel);
            }

        }

        #endregion
    }
}
