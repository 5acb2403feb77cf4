using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

#if NET3
using System.Threading;
#else
#endif
using System.Net;
using System.Security;
using System.IO.Pipes;
using System.Runtime.InteropServices;

using System.Linq;
using System.Diagnostics;
using Calderel.Data;
using System.Management;

namespace BribeRa
{
  /// <summary>
  /// Clase para usar funciones del api de JAWS.
  /// </summary>
  public static class Funciones
  {
    [DllImport("jfwapi.dll")]
    public static extern int JFWSayString(string sText, bool iInterrupt);

    [DllImport("jfwapi.dll")]
    public static extern bool JFWRunScript(string lpszScriptName);

    [DllImport("jfwapi.dll")]
    public static extern bool JFWRunFunction(string functionName);

    [DllImport("nvdaControllerClient32.dll")]
    public static extern void nvdaController_speakText(byte[] chars);

    [DllImport("nvdaControllerClient32.dll")]
    public static extern bool nvdaController_cancelSpeech();

    [DllImport("nvdaControllerClient32.dll")]
    public static extern int nvdaController_testIfRunning();

    public static bool TestJawsIsRunning()
    {
      return Process.GetProcessesByName("jfw").Any();
    }

    public static void WriteCookieCollectionToFile(string filename, CookieCollection cc)
    {
      if (cc == null || cc.Count == 0) return;
      using (Stream ms = File.Create(filename))
      using (BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8))
      {
        bw.Write(cc.Count);
        foreach (Cookie c in cc)
        {
          bw.Write(c.Name ?? "");
          bw.Write(c.Value ?? "");
          bw.Write(c.Path ?? "");
          bw.Write(c.Domain ?? "");
          bw.Write(c.Expires.ToBinary());
          bw.Write(c.Secure);
          bw.Write(c.HttpOnly);
        }
      }
    }

    public static CookieCollection ReadCookieCollectionFromFile(string filename)
    {
      CookieCollection cc = new CookieCollection();

      using (Stream s = File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
      using (BinaryReader br = new BinaryReader(s, Encoding.UTF8))
      {
        int count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
          Cookie c = new Cookie(br.ReadString(), br.ReadString(), br.ReadString(), br.ReadString());
          c.Expires = DateTime.FromBinary(br.ReadInt64());
          c.Secure = br.ReadBoolean();
          c.HttpOnly = br.ReadBoolean();
          cc.Add(c);
        }
      }
      return cc;
    }

    public static CookieCollection GetUnexpiredCookies(CookieCollection cc)
    {
      CookieCollection validCookies = new CookieCollection();

      foreach (Cookie c in cc)
      {
        if (!c.Expired)
          validCookies.Add(c);
      }
      return validCookies;
    }

    public static void ReadWholeStream(Stream stream, byte[] data)
    {
      int bytesRead = 0;
      int toRead = data.Length;
      while (toRead > 0)
      {
        int n = stream.Read(data, bytesRead, toRead);
        if (n <= 0)
          throw new EndOfStreamException(String.Format("End of stream reached with {0} bytes left to read", toRead));
        toRead -= n;
        bytesRead += n;
      }
    }

    public static string GetValidFileName(string file)
    {
      return GetValidFileName(file, null);
    }
    public static string GetValidFileName(string file, string path)
    {
      int l = 0;

      if (!string.IsNullOrEmpty(path) && path.Length > 240)
      {
        throw new Exception("El path es demasiado largo para poder guardar ficheros en esta carpeta. Elige una ruta más corta.");
      }

      foreach (char c in System.IO.Path.GetInvalidFileNameChars())
      {
        file = file.Replace(c.ToString(), "");
      }

      if (!string.IsNullOrEmpty(path))
        l = path.Length + file.Length;
      else
        l = file.Length;

      int pathLength = path == null ? 0 : path.Length;

      /// El límite es 255 pero hay que acortarlo un poco para que no dé problemas, por si acaso. Los restos últimos 3 4 caracteres siempre se conservan
      /// por si la extensión de los ficheros es importante.

      if (l > 247)
      {
        if (file.Substring(file.Length - 4, 1) == ".") // Comprobamos si dicho fichero tiene extensión.
        {
          string ext = file.Substring(file.Length - 3, 3);
          file = file.Substring(0, 244 - ext.Length - pathLength);
          file += "...." + ext;
        }
        else
        {
          file = file.Substring(0, 245-pathLength) + "...";
        }
      }
      return file;
    }

    public static string GetTamanoFichero(long? tam)
    {
      string sufijo;
      long? factor;

      if (!tam.HasValue)
        return "???";

      if (tam >= 1099511627776)
      {
        sufijo = "TB";
        factor = 1099511627776;
      }
      else if (tam >= 1073741824)
      {
        sufijo = "GB";
        factor = 1073741824;
      }
      else if (tam >= 1048576)
      {
        sufijo = "MB";
        factor = 1048576;
      }
      else if (tam >= 1024)
      {
        sufijo = "KB";
        factor = 1024;
      }
      else
      {
        sufijo = "bytes";
        factor = 1;
      }
      return (Math.Round(((double)(tam.Value) / (double)(factor)), 2)).ToString() + " " + sufijo;
    }

    public static SecureString GetCryptoKey()
    {
      SecureString key = new SecureString();
      foreach (char c in "CRYPTO_KEY_PLACEHOLDER")
        key.AppendChar(c);

      return key;
    }

    public static string GetConfigurationFile()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "calderel", "calderel.exe.config");
    }

    /// <summary>
    /// Convierte un tiempo en segundos a TimeSpan, acotado a días como mucho.
    /// </summary>
    public static TimeSpan GetTimeSpanTiempoTranscurrido(double tiempo)
    {
      int t = (int)tiempo;
      int días = 0;
      int horas = 0;
      int minutos = 0;
      int segundos = 0;

      if (t >= 86400) { días = t / 86400; t = t % 86400; };
      if (t >= 3600) { horas = t / 3600; t = t % 3600; };
      if (t >= 60) { minutos = t / 60; t = t % 60; };

      segundos = t;

      return new TimeSpan(días, horas, minutos, segundos);

    }


    /// <summary>
    /// Nos devuelve el tiempo transcurrido para un tiempo expresado en segundos.
    /// </summary>
    public static string GetTiempoTranscurrido(double tiempo)
    {
      int t = (int)tiempo;
      int días = 0;
      int horas = 0;
      int minutos = 0;
      int segundos = 0;

      List<string> tiemposTranscurridos = new List<string>();

      if (t >= 86400) { días = t / 86400; t = t % 86400; };
      if (t >= 3600) { horas = t / 3600; t = t % 3600; };
      if (t >= 60) { minutos = t / 60; t = t % 60; };

      segundos = t;
      if (días > 0) tiemposTranscurridos.Add(días + " días");
      if (horas > 0) tiemposTranscurridos.Add(horas + " horas");
      if (minutos > 0) tiemposTranscurridos.Add(minutos + " minutos");
      if (segundos > 0) tiemposTranscurridos.Add(segundos + " segundos");

      if (tiemposTranscurridos.Count == 0) tiemposTranscurridos.Add("0 segundos");

      return string.Join(", ", tiemposTranscurridos.Take(tiemposTranscurridos.Count - 1).ToArray()) + (tiemposTranscurridos.Count > 1 ? " y " : "") + tiemposTranscurridos[tiemposTranscurridos.Count - 1];
    }


    /// <summary>
    /// Windows version helper v1
    /// </summary>
    public static string GetOSInfo()
    {
      OperatingSystem os = Environment.OSVersion;
      StringBuilder text = new StringBuilder();

      object osname;
      using (ManagementObjectSearcher buscador = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
      using (ManagementObjectCollection resultados = buscador.Get())
        osname = resultados
        .OfType<ManagementObject>()
        .Select(x => x.GetPropertyValue("Caption"))
        .First();

      osname = osname != null ? osname.ToString() : "Unknown";

      text.Append(

                       "Sistema operativo: " + osname + ". " + os.Version.ToString() + "." + Environment.NewLine +

                       "Plataforma: " + os.Platform.ToString() + "." + Environment.NewLine +

                       "ServicePack: " + os.ServicePack + "." + Environment.NewLine +

                       "VersionString: " + os.VersionString + Environment.NewLine

                   );
      return text.ToString();
    }

    public static bool HasWriteAccessToFolder(string folderPath)
    {
      try
      {
        System.Security.AccessControl.DirectorySecurity ds = Directory.GetAccessControl(folderPath);
        // Reading the ACL is not enough: a rule for the user or one of the user's groups must
        // allow writing, and a denying rule wins.
        System.Security.Principal.WindowsIdentity usuario = System.Security.Principal.WindowsIdentity.GetCurrent();
        bool permitido = false;
        foreach (System.Security.AccessControl.FileSystemAccessRule regla in ds.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)))
        {
          if (!regla.IdentityReference.Equals(usuario.User) && !usuario.Groups.Contains(regla.IdentityReference)) continue;
          if ((regla.FileSystemRights & System.Security.AccessControl.FileSystemRights.WriteData) == 0) continue;
          if (regla.AccessControlType == System.Security.AccessControl.AccessControlType.Deny) return false;
          permitido = true;
        }
        return permitido;
      }
      catch (UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
