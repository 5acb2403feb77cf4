/*
 * Provides debugging aids. Play sounds a wave file from a fixed sounds folder to signal waiting,
 * success or failure. Write appends timestamped lines to a log file.
 */
using System;
using System.Text;
using System.IO;
using System.Media;

namespace BribeRa
{
  public static class Debug
  {
    const bool activado = true;

    public enum Sonidos
    {
      Espera,
      Bien,
      Mal
    }

    public static void Play(Sonidos s)
    {
      string ruta = @"C:\Users\All Users\Freedom Scientific\JAWS\12.0\SETTINGS\enu\SOUNDS";
      // When the folder is missing, Play returns without any sound or error.
      if (!Directory.Exists(ruta)) return;

      string fichero;
      switch (s)
      {
        case Sonidos.Espera:
          fichero = "Boink5.wav";
          break;
        case Sonidos.Bien:
          fichero = "StartMenu8.wav";
          break;
        case Sonidos.Mal:
          fichero = "Buzzer1.wav";
          break;
        // Reached only for an integer cast to Sonidos that matches none of its members.
        default:
          fichero = "CameraShutter2.wav";
          break;
      }

      SoundPlayer sp = new SoundPlayer();
      sp.SoundLocation = Path.Combine(ruta, fichero);
      if (File.Exists(sp.SoundLocation))
        sp.Play();
    }

    /// <summary>
    /// Shared by every Write call, so lines from concurrent threads are appended whole and in turn.
    /// </summary>
    static object objetoBloqueo = new object();

    

    /// <summary>
    /// A log that cannot be written (no D drive, no rights) is skipped, so logging never fails
    /// its caller.
    /// </summary>
    public static void Write(string text)
    {
      if (activado)
        lock (objetoBloqueo)
        {
          try
          {
            // The timestamp holds only hours, minutes and seconds, so entries from different days
            // cannot be told apart.
            File.AppendAllText(@"d:\log.txt", DateTime.Now.ToString("HH:mm:ss") + ": " + text + Environment.NewLine, Encoding.UTF8);
          }
          catch (IOException) { }
          catch (UnauthorizedAccessException) { }
        }
    }
  }
}
