// Stand-in for Bass.Net with BASS and bass_fx (not served): no sound comes out; lengths come from the WAV header or the MP3 frames, the rest is kept in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Un4seen.Bass
{
    public enum BASSInit { BASS_DEVICE_DEFAULT = 0 }
    public enum BASSError { BASS_OK = 0, BASS_ERROR_FILEOPEN = 2, BASS_ERROR_HANDLE = 5, BASS_ERROR_POSITION = 7, BASS_ERROR_ALREADY = 14, BASS_ERROR_ILLTYPE = 19, BASS_ERROR_ILLPARAM = 20, BASS_ERROR_NOPLAY = 24, BASS_ERROR_DECODE = 38, BASS_ERROR_FILEFORM = 41, BASS_ERROR_UNKNOWN = -1 }
    [Flags] public enum BASSFlag { BASS_DEFAULT = 0, BASS_STREAM_PRESCAN = 0x20000, BASS_STREAM_DECODE = 0x200000 }
    public enum BASSStreamSystem { STREAMFILE_NOBUFFER = 0 }
    public enum BASSAttribute { BASS_ATTRIB_VOL = 2, BASS_ATTRIB_TEMPO = 0x10000, BASS_ATTRIB_REVERSE_DIR = 0x11000 }
    [Flags] public enum BASSSync { BASS_SYNC_END = 2, BASS_SYNC_MIXTIME = 0x40000000 }
    public enum BASSActive { BASS_ACTIVE_STOPPED = 0, BASS_ACTIVE_PLAYING = 1, BASS_ACTIVE_STALLED = 2, BASS_ACTIVE_PAUSED = 3 }
    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);
    public delegate void FILECLOSEPROC(IntPtr user);
    public delegate long FILELENPROC(IntPtr user);
    public delegate int FILEREADPROC(IntPtr buffer, int length, IntPtr user);
    public delegate bool FILESEEKPROC(long offset, IntPtr user);

    public sealed class BASS_FILEPROCS
    {
        public FILECLOSEPROC close; public FILELENPROC length; public FILEREADPROC read; public FILESEEKPROC seek;
        public BASS_FILEPROCS(FILECLOSEPROC closeCallback, FILELENPROC lengthCallback, FILEREADPROC readCallback, FILESEEKPROC seekCallback)
        { close = closeCallback; length = lengthCallback; read = readCallback; seek = seekCallback; }
    }

    /// <summary>
    /// Ignores both arguments in this stub, whereas Bass.Net uses them to register the library.
    /// </summary>
    public static class BassNet { public static void Registration(string eMail, string registrationKey) { } }

    public static class Bass
    {
        /// <summary>
        /// Un flujo leído de un fichero o de los callbacks, o un efecto que envuelve a su origen. Las longitudes
        /// se cuentan en bytes de PCM de 16 bits, y la posición en segundos desde el reloj del último arranque.
        /// </summary>
        internal sealed class Canal
        {
            public Canal Origen;
            public long Longitud;
            public int BytesPorSegundo;
            public bool SoloDecodificar;
            public BASS_FILEPROCS Procs;
            public IntPtr User;
            public readonly Dictionary<BASSAttribute, float> Atributos = new Dictionary<BASSAttribute, float> { { BASSAttribute.BASS_ATTRIB_VOL, 1f } };
            public readonly List<Action> SyncsFin = new List<Action>();
            public BASSActive Estado = BASSActive.BASS_ACTIVE_STOPPED;
            public double Inicio;
            public readonly Stopwatch Reloj = new Stopwatch();
            public Timer Vigilante;
            public double Duracion { get { return Longitud / (double)BytesPorSegundo; } }
        }

        static readonly object cerrojo = new object();
        static readonly Dictionary<int, Canal> canales = new Dictionary<int, Canal>();
        static int ultimoHandle;
        static bool iniciado;
        [ThreadStatic] static BASSError error;

        static bool Falla(BASSError codigo) { error = codigo; return false; }
        static int SinHandle(BASSError codigo) { error = codigo; return 0; }

        static Canal Buscar(int handle)
        {
            Canal c;
            error = canales.TryGetValue(handle, out c) ? BASSError.BASS_OK : BASSError.BASS_ERROR_HANDLE;
            return c;
        }

        static int Registrar(Canal c)
        {
            canales.Add(++ultimoHandle, c);
            error = BASSError.BASS_OK;
            return ultimoHandle;
        }

        /// <summary>Tempo (en % sobre el normal) y sentido de todos los eslabones de la cadena del canal.</summary>
        static double Velocidad(Canal c)
        {
            double v = 1;
            for (; c != null; c = c.Origen)
            {
                float valor;
                if (c.Atributos.TryGetValue(BASSAttribute.BASS_ATTRIB_TEMPO, out valor)) v *= 1 + valor / 100.0;
                if (c.Atributos.TryGetValue(BASSAttribute.BASS_ATTRIB_REVERSE_DIR, out valor) && valor < 0) v = -v;
            }
            return v;
        }

        static double Posicion(Canal c)
        {
            return Math.Max(0, Math.Min(c.Duracion, c.Inicio + c.Reloj.Elapsed.TotalSeconds * Velocidad(c)));
        }

        /// <summary>Guarda la posición alcanzada como nuevo punto de partida del reloj.</summary>
        static void Fijar(Canal c)
        {
            c.Inicio = Posicion(c);
            if (c.Reloj.IsRunning) c.Reloj.Restart(); else c.Reloj.Reset();
        }

        static void Detener(Canal c, BASSActive estado)
        {
            Fijar(c);
            c.Reloj.Reset();
            if (c.Vigilante != null) c.Vigilante.Dispose();
            c.Vigilante = null;
            c.Estado = estado;
        }

        /// <summary>Mientras suena, comprueba si el canal llegó a su fin (o a su principio, al revés) y llama a los syncs de fin.</summary>
        static void Vigilar(object estado)
        {
            Canal c = (Canal)estado;
            Action[] syncs;
            lock (cerrojo)
            {
                if (c.Estado != BASSActive.BASS_ACTIVE_PLAYING) return;
                double pos = Posicion(c), v = Velocidad(c);
                if ((v > 0 && pos < c.Duracion) || (v < 0 && pos > 0)) return;
                Detener(c, BASSActive.BASS_ACTIVE_STOPPED);
                syncs = c.SyncsFin.ToArray();
            }
            foreach (Action sync in syncs) sync();
        }

        /// <summary>Mide el sonido: WAV por su cabecera, si no MP3 por sus tramas.</summary>
        static bool Medir(Stream s, Canal c)
        {
            try
            {
                BinaryReader r = new BinaryReader(s);
                byte[] cab = r.ReadBytes(12);
                if (cab.Length == 12 && Encoding.ASCII.GetString(cab, 0, 4) == "RIFF" && Encoding.ASCII.GetString(cab, 8, 4) == "WAVE")
                {
                    int numCanales = 0, frecuencia = 0, alineacion = 0;
                    while (s.Position + 8 <= s.Length)
                    {
                        string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                        long tam = r.ReadUInt32(), siguiente = s.Position + tam + (tam & 1);
                        if (id == "fmt ")
                        {
                            r.ReadInt16();
                            numCanales = r.ReadInt16();
                            frecuencia = r.ReadInt32();
                            r.ReadInt32();
                            alineacion = r.ReadInt16();
                        }
                        else if (id == "data" && alineacion > 0)
                        {
                            c.BytesPorSegundo = frecuencia * numCanales * 2;
                            c.Longitud = tam / alineacion * numCanales * 2;
                            return c.BytesPorSegundo > 0;
                        }
                        s.Position = siguiente;
                    }
                    return false;
                }
                s.Position = 0;
                NLayer.MpegFile mp3 = new NLayer.MpegFile(s);
                c.BytesPorSegundo = mp3.SampleRate * mp3.Channels * 2;
                c.Longitud = mp3.Length / sizeof(float) * 2;
                return c.BytesPorSegundo > 0;
            }
            catch (Exception)
            {
                // Ni WAV ni MP3 legible.
                return false;
            }
        }

        /// <summary>
        /// Opens no output device and ignores every argument; it only refuses a second call with
        /// BASS_ERROR_ALREADY, where BASS initializes the given device at the given frequency.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win, Guid clsid)
        {
            lock (cerrojo)
            {
                if (iniciado) return Falla(BASSError.BASS_ERROR_ALREADY);
                iniciado = true;
                error = BASSError.BASS_OK;
                return true;
            }
        }

        public static BASSError BASS_ErrorGetCode() { return error; }

        /// <summary>
        /// Ignores offset and length and measures the whole file, recognising only WAV and MP3,
        /// while BASS honours both arguments and also opens OGG and AIFF files; a file readable as
        /// neither fails with BASS_ERROR_FILEFORM.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            Canal c = new Canal { SoloDecodificar = (flags & BASSFlag.BASS_STREAM_DECODE) != 0 };
            try
            {
                using (FileStream fs = File.OpenRead(file))
                    if (!Medir(fs, c)) return SinHandle(BASSError.BASS_ERROR_FILEFORM);
            }
            catch (IOException) { return SinHandle(BASSError.BASS_ERROR_FILEOPEN); }
            catch (UnauthorizedAccessException) { return SinHandle(BASSError.BASS_ERROR_FILEOPEN); }
            lock (cerrojo) return Registrar(c);
        }

        /// <summary>
        /// Copies everything up to what length reports into memory before returning, whereas BASS
        /// with STREAMFILE_NOBUFFER pulls data through the callbacks while the stream is in use;
        /// here close runs only from BASS_StreamFree.
        /// </summary>
        public static int BASS_StreamCreateFileUser(BASSStreamSystem system, BASSFlag flags, BASS_FILEPROCS procs, IntPtr user)
        {
            Canal c = new Canal { SoloDecodificar = (flags & BASSFlag.BASS_STREAM_DECODE) != 0, Procs = procs, User = user };
            // Lee a memoria, por los callbacks, todo lo que el llamador dice que mide.
            MemoryStream ms = new MemoryStream();
            IntPtr bufer = Marshal.AllocHGlobal(65536);
            try
            {
                procs.seek(0, user);
                byte[] trozo = new byte[65536];
                for (int n; ms.Length < procs.length(user) && (n = procs.read(bufer, trozo.Length, user)) > 0; )
                {
                    Marshal.Copy(bufer, trozo, 0, n);
                    ms.Write(trozo, 0, n);
                }
            }
            finally { Marshal.FreeHGlobal(bufer); }
            ms.Position = 0;
            if (!Medir(ms, c)) return SinHandle(BASSError.BASS_ERROR_FILEFORM);
            lock (cerrojo) return Registrar(c);
        }

        /// <summary>
        /// Accepts any source channel, whereas BASS_FX requires a decoding source created with
        /// BASS_STREAM_DECODE and otherwise fails with BASS_ERROR_DECODE.
        /// </summary>
        internal static int CrearEfecto(int channel, BASSFlag flags, BASSAttribute atributo, float valorInicial)
        {
            lock (cerrojo)
            {
                Canal origen = Buscar(channel);
                if (origen == null) return 0;
                Canal c = new Canal { Origen = origen, Longitud = origen.Longitud, BytesPorSegundo = origen.BytesPorSegundo, SoloDecodificar = (flags & BASSFlag.BASS_STREAM_DECODE) != 0 };
                c.Atributos[atributo] = valorInicial;
                return Registrar(c);
            }
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                // Only volume and the channel's own effect attribute are known here, so attributes
                // that BASS accepts on any channel, such as pan or frequency, fail with
                // BASS_ERROR_ILLTYPE.
                if (!c.Atributos.ContainsKey(attrib)) return Falla(BASSError.BASS_ERROR_ILLTYPE);
                // Tempo y sentido cambian la velocidad de los canales que envuelven a este.
                foreach (Canal otro in canales.Values) Fijar(otro);
                c.Atributos[attrib] = value;
                return true;
            }
        }

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                if (!c.Atributos.TryGetValue(attrib, out value)) return Falla(BASSError.BASS_ERROR_ILLTYPE);
                return true;
            }
        }

        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return 0;
                // Only end syncs are kept, with or without MIXTIME, and the other sync types that
                // BASS offers fail here. End syncs fire from a timer thread that polls every 10
                // ms, after the channel has been stopped, not from the mixer.
                if ((type & ~BASSSync.BASS_SYNC_MIXTIME) != BASSSync.BASS_SYNC_END) return SinHandle(BASSError.BASS_ERROR_ILLTYPE);
                int sync = ++ultimoHandle;
                c.SyncsFin.Add(() => proc(sync, handle, 0, user));
                return sync;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                if (c.SoloDecodificar) return Falla(BASSError.BASS_ERROR_DECODE);
                if (restart) c.Inicio = 0;
                if (c.Estado != BASSActive.BASS_ACTIVE_PLAYING)
                {
                    c.Estado = BASSActive.BASS_ACTIVE_PLAYING;
                    c.Reloj.Restart();
                    c.Vigilante = new Timer(Vigilar, c, 10, 10);
                }
                return true;
            }
        }

        public static bool BASS_ChannelPause(int handle)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                if (c.Estado != BASSActive.BASS_ACTIVE_PLAYING) return Falla(BASSError.BASS_ERROR_NOPLAY);
                Detener(c, BASSActive.BASS_ACTIVE_PAUSED);
                return true;
            }
        }

        public static bool BASS_ChannelStop(int handle)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                Detener(c, BASSActive.BASS_ACTIVE_STOPPED);
                return true;
            }
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return -1;
                return pos / (double)c.BytesPorSegundo;
            }
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return -1;
                return (long)(Posicion(c) * c.BytesPorSegundo);
            }
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return -1;
                return c.Longitud;
            }
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                if (c == null) return false;
                if (seconds < 0 || seconds > c.Duracion) return Falla(BASSError.BASS_ERROR_POSITION);
                c.Inicio = seconds;
                if (c.Reloj.IsRunning) c.Reloj.Restart();
                return true;
            }
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            lock (cerrojo)
            {
                Canal c = Buscar(handle);
                return c == null ? BASSActive.BASS_ACTIVE_STOPPED : c.Estado;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            Canal c;
            lock (cerrojo)
            {
                c = Buscar(handle);
                if (c == null) return false;
                Detener(c, BASSActive.BASS_ACTIVE_STOPPED);
                canales.Remove(handle);
            }
            if (c.Procs != null) c.Procs.close(c.User);
            return true;
        }
    }
}

namespace Un4seen.Bass.AddOn.Fx
{
    public static class BassFx
    {
        /// <summary>El sentido inicial es hacia atrás (-1).</summary>
        public static int BASS_FX_ReverseCreate(int channel, float decodingBlockLength, BASSFlag flags)
        {
            // decodingBlockLength is ignored, whereas BASS_FX uses it as the size of the blocks
            // decoded backwards.
            return Bass.CrearEfecto(channel, flags, BASSAttribute.BASS_ATTRIB_REVERSE_DIR, -1f);
        }

        public static int BASS_FX_TempoCreate(int channel, BASSFlag flags)
        {
            return Bass.CrearEfecto(channel, flags, BASSAttribute.BASS_ATTRIB_TEMPO, 0f);
        }
    }
}
