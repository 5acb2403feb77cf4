// Stand-in for Bass.Net/BASS (with the bass_fx add-on): not served. Compile-level skeleton; to be filled in.
using System;

namespace Un4seen.Bass
{
    public enum BASSInit { BASS_DEVICE_DEFAULT = 0 }
    public enum BASSError { BASS_OK = 0, BASS_ERROR_FILEOPEN = 2, BASS_ERROR_HANDLE = 5, BASS_ERROR_ALREADY = 14, BASS_ERROR_ILLPARAM = 20, BASS_ERROR_FILEFORM = 41, BASS_ERROR_UNKNOWN = -1 }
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

    public static class BassNet { public static void Registration(string eMail, string registrationKey) { } }

    public static class Bass
    {
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win, Guid clsid) { throw new NotImplementedException(); }
        public static BASSError BASS_ErrorGetCode() { throw new NotImplementedException(); }
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags) { throw new NotImplementedException(); }
        public static int BASS_StreamCreateFileUser(BASSStreamSystem system, BASSFlag flags, BASS_FILEPROCS procs, IntPtr user) { throw new NotImplementedException(); }
        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value) { throw new NotImplementedException(); }
        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value) { throw new NotImplementedException(); }
        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user) { throw new NotImplementedException(); }
        public static bool BASS_ChannelPlay(int handle, bool restart) { throw new NotImplementedException(); }
        public static bool BASS_ChannelPause(int handle) { throw new NotImplementedException(); }
        public static bool BASS_ChannelStop(int handle) { throw new NotImplementedException(); }
        public static double BASS_ChannelBytes2Seconds(int handle, long pos) { throw new NotImplementedException(); }
        public static long BASS_ChannelGetPosition(int handle) { throw new NotImplementedException(); }
        public static long BASS_ChannelGetLength(int handle) { throw new NotImplementedException(); }
        public static bool BASS_ChannelSetPosition(int handle, double seconds) { throw new NotImplementedException(); }
        public static BASSActive BASS_ChannelIsActive(int handle) { throw new NotImplementedException(); }
        public static bool BASS_StreamFree(int handle) { throw new NotImplementedException(); }
    }
}

namespace Un4seen.Bass.AddOn.Fx
{
    public static class BassFx
    {
        public static int BASS_FX_ReverseCreate(int channel, float decodingBlockLength, BASSFlag flags) { throw new NotImplementedException(); }
        public static int BASS_FX_TempoCreate(int channel, BASSFlag flags) { throw new NotImplementedException(); }
    }
}
