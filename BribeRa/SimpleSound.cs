/*
 * Plays a WAV file by path with System.Media, returning silently when no file exists there.
 */
using System.Media;
using System.IO;

namespace BribeRa
{
    public static class SimpleSound
    {

        public static void PlaySound(string s)
        {
            if (!File.Exists(s)) return;
            using (SoundPlayer sp = new SoundPlayer())
            {
                sp.SoundLocation = s;
                sp.Load();
                sp.Play();
            }
        }

    }

}
