/*
 * Keeps the application's user settings in static properties and moves them to and from the
 * appSettings section of a per-user configuration file. LoadConfiguration runs once per process.
 * It first copies a legacy file from beside the executable into the per-user location if that
 * location has no file yet. It then reads each key, applying a default when the key is missing or
 * cannot be parsed. SaveConfiguration makes sure a load has happened, reopens the file, writes
 * every key from the current property values and saves. The password goes through CifraPassword on
 * the way out and DescifraPassword on the way in, so only its protected form is written.
 */
using System;
using System.Configuration;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace BribeRa
{
  public static class ConfigCalderel
  {

    /// <summary>
    /// Set only as the last step of a successful LoadConfiguration. A load that throws leaves it
    /// false, so the next call reads the file again.
    /// </summary>
    private static bool _inicializada = false;

    /// <summary>
    /// Field defaults such as false here stay in effect when a load leaves a property untouched.
    /// </summary>
    private static bool _recordarDonacion;
    public static bool RecordarDonacion
    {
      get { return _recordarDonacion; }
      set { _recordarDonacion = value; }
    }

    
    private static string _idioma;
    public static string Idioma
    {
      get { return _idioma; }
      set { _idioma = value; }
    }

    
    private static bool _buscarActualizaciones;
    public static bool buscarActualizaciones
    {
      get { return _buscarActualizaciones; }
      set { _buscarActualizaciones = value; }
    }

    
    private static bool _buscarActualizacionesBeta;
    public static bool buscarActualizacionesBeta
    {
      get { return _buscarActualizacionesBeta; }
      set { _buscarActualizacionesBeta = value; }
    }

    
    private static string _ultimaVersionAbierta;
    public static string UltimaVersionAbierta
    {
      get { return _ultimaVersionAbierta; }
      set { _ultimaVersionAbierta = value; }
    }

    /// <summary>
    /// Kept as an int and written back with ToString. A stored value that is not a valid integer
    /// leaves it unchanged, which is 0 on the first load.
    /// </summary>
    private static int _pidProcesoAutoupdater;
    public static int PidProcesoAutoupdater
    {
      get { return _pidProcesoAutoupdater; }
      set { _pidProcesoAutoupdater = value; }
    }

    
    private static bool _inicioPorPrimeraVez;
    public static bool InicioPorPrimeraVez
    {
      get { return _inicioPorPrimeraVez; }
      set { _inicioPorPrimeraVez = value; }
    }

    
    private static string _rutaBiblioteca;
    public static string RutaBiblioteca
    {
      get { return _rutaBiblioteca; }
      set { _rutaBiblioteca = value; }
    }


    
    private static int _numReintentosParaCancelar;
    public static int NumReintentosParaCancelar
    {
      get { return _numReintentosParaCancelar; }
      set { _numReintentosParaCancelar = value; }
    }

    
    private static int _numMaximoDescargasSimultaneas;
    public static int NumMaximoDescargasSimultaneas
    {
      get { return _numMaximoDescargasSimultaneas; }
      set { _numMaximoDescargasSimultaneas = value; }
    }

    
    private static bool _mostrarAvisoLegalONCE;
    public static bool MostrarAvisoLegalONCE
    {
      get { return _mostrarAvisoLegalONCE; }
      set { _mostrarAvisoLegalONCE = value; }
    }

    
    private static string _nombre;
    public static string Nombre
    {
      get { return _nombre; }
      set { _nombre = value; }
    }

    
    private static string _email;
    public static string Email
    {
      get { return _email; }
      set { _email = value; }
    }

    
    private static string _usuarioONCE;
    public static string UsuarioONCE
    {
      get { return _usuarioONCE; }
      set { _usuarioONCE = value; }
    }

    
    /// <summary>
    /// Held as plain text in memory. Only the copy written by SaveConfiguration is protected.
    /// </summary>
    private static string _passwordONCE;
    public static string PasswordONCE
    {
      get { return _passwordONCE; }
      set { _passwordONCE = value; }
    }

    
    private static DateTime? _ultimaDescargaDesplegablesONCE;
    public static DateTime? UltimaDescargaDesplegablesONCE
    {
      get { return _ultimaDescargaDesplegablesONCE; }
      set { _ultimaDescargaDesplegablesONCE = value; }
    }

    
    private static bool _activarPestanaDepuracion;
    public static bool ActivarPestanaDepuracion
    {
      get { return _activarPestanaDepuracion; }
      set { _activarPestanaDepuracion = value; }
    }

    
    private static bool _activarDepuracion;
    public static bool ActivarDepuracion
    {
      get { return _activarDepuracion; }
      set { _activarDepuracion = value; }
    }

    /// <summary>
    /// Indica que al enviar automáticamente sugerencias ser saltará el cuadro de diálogo de confirmación.
    /// </summary>
    private static TiposEnvioDepuracion _tipoEnvioDepuracion;
    public static TiposEnvioDepuracion TipoEnvioDepuracion
    {
      get { return _tipoEnvioDepuracion; }
      set { _tipoEnvioDepuracion = value; }
    }
    /// <summary>
    /// Stored in the file by its integer value, so Automaticamente is 0 and PedirConfirmacion is 1.
    /// Reordering or renumbering these members changes the meaning of files that already exist.
    /// </summary>
    public enum TiposEnvioDepuracion
    {
      Automaticamente,
      PedirConfirmacion
    }

    /// <summary>
    /// Nuevo tipo de cargar la configuración dentro de la propia aplicación usando class.property.
    /// </summary>
    public static void LoadConfiguration()
    {
      // The es-ES culture is used only to parse the stored download date. SaveConfiguration
      // formats that date with the same culture, so the day-before-month order matches in both
      // directions.
      CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("es-ES");
      string mApplicationPath = AppDomain.CurrentDomain.BaseDirectory;

      // Later calls return here without rereading the file, so in-memory changes made after the
      // first load are not overwritten.
      if (_inicializada) return;

      Configuration conf = null;

      // Legacy location next to the executable. It is only read, and only to seed the per-user
      // file.
      string oldFile = Path.Combine(mApplicationPath, "calderel.exe.config");
      string newFile = Funciones.GetConfigurationFile();
      // Migration happens only when the per-user file is missing and the legacy one exists. An
      // existing per-user file is never replaced.
      if (!File.Exists(newFile) && File.Exists(oldFile))
      {
        try
        {
          string folder = Path.GetDirectoryName(newFile);
          if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
          // The directory is created first because File.Copy does not create missing folders.
          File.Copy(oldFile, newFile);
        }
        catch(Exception ex)
        {
          // Any failure to create the folder or copy the file is rethrown with the original as
          // inner exception. Nothing after this point runs, and the class stays uninitialised.
          throw new Exception("Error al trasladar el fichero de configuración de la ubicación actual a la ubicación del usuario.", ex);
        }
      }

      // The file is opened through an explicit file map rather than the executable's own config.
      // When the file is absent, every key lookup below returns null and the defaults apply.
      conf = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename =  Funciones.GetConfigurationFile()}, ConfigurationUserLevel.None);

      bool tmpbool;
      int tmpInt;


      // Missing, blank or unparseable values all count as a first start. For example, "maybe"
      // gives true.
      if (conf.AppSettings.Settings["inicioPorPrimeraVez"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["inicioPorPrimeraVez"].Value) && bool.TryParse(conf.AppSettings.Settings["inicioPorPrimeraVez"].Value, out tmpbool))
        InicioPorPrimeraVez = tmpbool;
      else
        InicioPorPrimeraVez = true;

      // A present but unparseable value, such as "yes", matches neither branch's assignment and
      // leaves RecordarDonacion at its previous value. Only a missing or empty key gives the
      // default of true.
      if (conf.AppSettings.Settings["recordarDonacion"] != null && !String.IsNullOrEmpty(conf.AppSettings.Settings["recordarDonacion"].Value))
      {
        if (bool.TryParse(conf.AppSettings.Settings["recordarDonacion"].Value, out tmpbool))
          RecordarDonacion = tmpbool;
      }
      else
      {
        RecordarDonacion = true;
      }

      // With no stored language, Idioma keeps its current value, which is null on the first load.
      if (conf.AppSettings.Settings["idioma"] != null && !String.IsNullOrEmpty(conf.AppSettings.Settings["idioma"].Value))
        Idioma = conf.AppSettings.Settings["idioma"].Value;

      // Unlike the TryParse reads, bool.Parse throws on any text other than true or false in any
      // letter case. The load then stops before _inicializada is set.
      if (conf.AppSettings.Settings["buscarActualizaciones"] != null && !String.IsNullOrEmpty(conf.AppSettings.Settings["buscarActualizaciones"].Value))
        buscarActualizaciones = bool.Parse(conf.AppSettings.Settings["buscarActualizaciones"].Value);

      if (conf.AppSettings.Settings["buscarActualizacionesBeta"] != null && !String.IsNullOrEmpty(conf.AppSettings.Settings["buscarActualizacionesBeta"].Value))
        buscarActualizacionesBeta = bool.Parse(conf.AppSettings.Settings["buscarActualizacionesBeta"].Value);

      if (conf.AppSettings.Settings["ultimaVersionAbierta"] != null && !String.IsNullOrEmpty(conf.AppSettings.Settings["ultimaVersionAbierta"].Value))
        UltimaVersionAbierta = conf.AppSettings.Settings["ultimaVersionAbierta"].Value;

      // Only null is tested here. An empty or non-numeric value fails TryParse and leaves the
      // previous process id in place.
      if (conf.AppSettings.Settings["pidProcesoAutoupdater"] != null && conf.AppSettings.Settings["pidProcesoAutoupdater"].Value != null && int.TryParse(conf.AppSettings.Settings["pidProcesoAutoupdater"].Value, out tmpInt))
      {
        PidProcesoAutoupdater = tmpInt;
      }

      // A blank path keeps the current RutaBiblioteca instead of clearing it.
      if (conf.AppSettings.Settings["rutaBiblioteca"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["rutaBiblioteca"].Value))
        RutaBiblioteca = conf.AppSettings.Settings["rutaBiblioteca"].Value;

      // Falls back to 5 attempts when the value is missing, blank or not an integer.
      if (conf.AppSettings.Settings["numReintentosParaCancelar"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["numReintentosParaCancelar"].Value) & int.TryParse(conf.AppSettings.Settings["numReintentosParaCancelar"].Value, out tmpInt))
        NumReintentosParaCancelar = tmpInt;
      else
        NumReintentosParaCancelar = 5;

      // The default of 5 also covers unparseable text. A stored 0 or negative number is accepted
      // as it stands.
      if (conf.AppSettings.Settings["numMaximoDescargasSimultaneas"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["numMaximoDescargasSimultaneas"].Value) && int.TryParse(conf.AppSettings.Settings["numMaximoDescargasSimultaneas"].Value, out tmpInt))
        NumMaximoDescargasSimultaneas = tmpInt;
      else
        NumMaximoDescargasSimultaneas = 5;

      if (conf.AppSettings.Settings["mostrarAvisoLegalONCE"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["mostrarAvisoLegalONCE"].Value) && bool.TryParse(conf.AppSettings.Settings["mostrarAvisoLegalONCE"].Value, out tmpbool))
        MostrarAvisoLegalONCE = tmpbool;
      else
        MostrarAvisoLegalONCE = true;


      // Whitespace-only values are normalised to null. SaveConfiguration then writes null for the
      // key, so the round trip stays null.
      if (conf.AppSettings.Settings["nombre"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["nombre"].Value))
        Nombre = conf.AppSettings.Settings["nombre"].Value;
      else
        Nombre = null;

      if (conf.AppSettings.Settings["email"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["email"].Value))
        Email = conf.AppSettings.Settings["email"].Value;
      else
        Email = null;

      if (conf.AppSettings.Settings["usuarioONCE"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["usuarioONCE"].Value))
        UsuarioONCE = conf.AppSettings.Settings["usuarioONCE"].Value;
      else
        UsuarioONCE = null;

      // DescifraPassword also accepts values stored in plain text, returning them unchanged.
      if (conf.AppSettings.Settings["passwordONCE"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["passwordONCE"].Value))
        PasswordONCE = DescifraPassword(conf.AppSettings.Settings["passwordONCE"].Value);
      else
        PasswordONCE = null;

      DateTime tmpDateTime;
      // Any missing or unparseable date clears the value to null rather than keeping an older one.
      if (conf.AppSettings.Settings["ultimaDescargaDesplegablesONCE"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["ultimaDescargaDesplegablesONCE"].Value) && DateTime.TryParse(conf.AppSettings.Settings["ultimaDescargaDesplegablesONCE"].Value, cultureInfo, DateTimeStyles.AdjustToUniversal, out tmpDateTime))
        UltimaDescargaDesplegablesONCE = tmpDateTime;
      else
        UltimaDescargaDesplegablesONCE = null;

      // Every failure path ends at false, so the debug tab is hidden unless the file explicitly
      // says true.
      if (conf.AppSettings.Settings["activarPestanaDepuracion"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["activarPestanaDepuracion"].Value))
      {
        if (bool.TryParse(conf.AppSettings.Settings["activarPestanaDepuracion"].Value, out tmpbool))
          ActivarPestanaDepuracion = tmpbool;
        else
          ActivarPestanaDepuracion = false;
      }
      else
        ActivarPestanaDepuracion = false;

      // Same rule as the tab flag: anything other than a parseable true gives false.
      if (conf.AppSettings.Settings["activarDepuracion"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["activarDepuracion"].Value))
      {
        if (bool.TryParse(conf.AppSettings.Settings["activarDepuracion"].Value, out tmpbool))
          ActivarDepuracion = tmpbool;
        else
          ActivarDepuracion = false;
      }
      else
        ActivarDepuracion = false;

      // Any missing, non-numeric or out-of-range value falls back to PedirConfirmacion.
      if (conf.AppSettings.Settings["tipoEnvioDepuracion"] != null && !String.IsNullOrWhiteSpace(conf.AppSettings.Settings["tipoEnvioDepuracion"].Value))
      {
        if (int.TryParse(conf.AppSettings.Settings["tipoEnvioDepuracion"].Value, out tmpInt))
        {
          // IsDefined rejects integers with no matching member. For example, "1" gives
          // PedirConfirmacion, "0" gives Automaticamente, and "7" falls to the else branch.
          if(Enum.IsDefined(typeof(TiposEnvioDepuracion),tmpInt))
            TipoEnvioDepuracion = (TiposEnvioDepuracion)tmpInt;
          else
            TipoEnvioDepuracion = TiposEnvioDepuracion.PedirConfirmacion;
        }
        else
        {
          TipoEnvioDepuracion = TiposEnvioDepuracion.PedirConfirmacion;
        }
      }
      else
        TipoEnvioDepuracion = TiposEnvioDepuracion.PedirConfirmacion;

      // Marked only after every key has been read, so a partial load is never treated as complete.
      _inicializada = true;
    }

    /// <summary>
    /// Writes every property back, including defaults chosen during the load, so the file ends up
    /// with the full set of keys.
    /// </summary>
    public static void SaveConfiguration()
    {
      Configuration conf = null;

      // Loading first keeps unset static fields from overwriting stored values with nulls and
      // zeros.
      if (!_inicializada) LoadConfiguration();

      // The file is reopened rather than reusing the Configuration from the load, so the save
      // starts from what is currently on disk.
      conf = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = Funciones.GetConfigurationFile() }, ConfigurationUserLevel.None);

      // Each key follows the same pattern. The existing entry is updated, or it is added when
      // absent, because Add on an existing key would not update it in place.
      if (conf.AppSettings.Settings["inicioPorPrimeraVez"] != null)
        conf.AppSettings.Settings["inicioPorPrimeraVez"].Value = InicioPorPrimeraVez.ToString();
      else
        conf.AppSettings.Settings.Add("inicioPorPrimeraVez", InicioPorPrimeraVez.ToString());

      if (conf.AppSettings.Settings["recordarDonacion"] != null)
        conf.AppSettings.Settings["recordarDonacion"].Value = RecordarDonacion.ToString();
      else
        conf.AppSettings.Settings.Add("recordarDonacion", RecordarDonacion.ToString());
      
      // A null Idioma is written as a null value, and the next load reads that as missing.
      if (conf.AppSettings.Settings["idioma"] != null)
        conf.AppSettings.Settings["idioma"].Value = Idioma;
      else
        conf.AppSettings.Settings.Add("idioma", Idioma);

      if (conf.AppSettings.Settings["buscarActualizaciones"] != null)
        conf.AppSettings.Settings["buscarActualizaciones"].Value = buscarActualizaciones.ToString();
      else
        conf.AppSettings.Settings.Add("buscarActualizaciones", buscarActualizaciones.ToString());

      if (conf.AppSettings.Settings["buscarActualizacionesBeta"] != null)
        conf.AppSettings.Settings["buscarActualizacionesBeta"].Value = buscarActualizacionesBeta.ToString();
      else
        conf.AppSettings.Settings.Add("buscarActualizacionesBeta", buscarActualizacionesBeta.ToString());

      if (conf.AppSettings.Settings["ultimaVersionAbierta"] != null)
        conf.AppSettings.Settings["ultimaVersionAbierta"].Value = UltimaVersionAbierta;
      else
        conf.AppSettings.Settings.Add("ultimaVersionAbierta", UltimaVersionAbierta);

      if (conf.AppSettings.Settings["pidProcesoAutoupdater"] != null)
        conf.AppSettings.Settings["pidProcesoAutoupdater"].Value = PidProcesoAutoupdater.ToString();
      else
        conf.AppSettings.Settings.Add("pidProcesoAutoupdater", PidProcesoAutoupdater.ToString());

      if (conf.AppSettings.Settings["rutaBiblioteca"] != null)
        conf.AppSettings.Settings["rutaBiblioteca"].Value = RutaBiblioteca;
      else
        conf.AppSettings.Settings.Add("rutaBiblioteca", RutaBiblioteca);

      if (conf.AppSettings.Settings["numReintentosParaCancelar"] != null)
        conf.AppSettings.Settings["numReintentosParaCancelar"].Value = NumReintentosParaCancelar.ToString();
      else
        conf.AppSettings.Settings.Add("numReintentosParaCancelar", NumReintentosParaCancelar.ToString());


      if (conf.AppSettings.Settings["numMaximoDescargasSimultaneas"] != null)
        conf.AppSettings.Settings["numMaximoDescargasSimultaneas"].Value = NumMaximoDescargasSimultaneas.ToString();
      else
        conf.AppSettings.Settings.Add("numMaximoDescargasSimultaneas", NumMaximoDescargasSimultaneas.ToString());

      if (conf.AppSettings.Settings["mostrarAvisoLegalONCE"] != null)
        conf.AppSettings.Settings["mostrarAvisoLegalONCE"].Value = MostrarAvisoLegalONCE.ToString();
      else
        conf.AppSettings.Settings.Add("mostrarAvisoLegalONCE", MostrarAvisoLegalONCE.ToString());


      if (conf.AppSettings.Settings["nombre"] != null)
        conf.AppSettings.Settings["nombre"].Value = Nombre;
      else
        conf.AppSettings.Settings.Add("nombre", Nombre);

      if (conf.AppSettings.Settings["email"] != null)
        conf.AppSettings.Settings["email"].Value = Email;
      else
        conf.AppSettings.Settings.Add("email", Email);

      if (conf.AppSettings.Settings["usuarioONCE"] != null)
        conf.AppSettings.Settings["usuarioONCE"].Value = UsuarioONCE;
      else
        conf.AppSettings.Settings.Add("usuarioONCE", UsuarioONCE);

      // The password is written protected for the current user, never as plain text.
      if (conf.AppSettings.Settings["passwordONCE"] != null)
        conf.AppSettings.Settings["passwordONCE"].Value = CifraPassword(PasswordONCE);
      else
        conf.AppSettings.Settings.Add("passwordONCE", CifraPassword(PasswordONCE));

      // The es-ES format here must match the culture LoadConfiguration parses with. Changing only
      // one side would make stored dates unreadable and reset them to null.
      if (conf.AppSettings.Settings["ultimaDescargaDesplegablesONCE"] != null)
        conf.AppSettings.Settings["ultimaDescargaDesplegablesONCE"].Value = !UltimaDescargaDesplegablesONCE.HasValue ? null : UltimaDescargaDesplegablesONCE.Value.ToString(CultureInfo.CreateSpecificCulture("es-ES"));
      else
        conf.AppSettings.Settings.Add("ultimaDescargaDesplegablesONCE", !UltimaDescargaDesplegablesONCE.HasValue ? null : UltimaDescargaDesplegablesONCE.Value.ToString(CultureInfo.CreateSpecificCulture("es-ES")));

      if (conf.AppSettings.Settings["activarPestanaDepuracion"] != null)
        conf.AppSettings.Settings["activarPestanaDepuracion"].Value = ActivarPestanaDepuracion.ToString();
      else
        conf.AppSettings.Settings.Add("activarPestanaDepuracion", ActivarPestanaDepuracion.ToString());

      if (conf.AppSettings.Settings["activarDepuracion"] != null)
        conf.AppSettings.Settings["activarDepuracion"].Value = ActivarDepuracion.ToString();
      else
        conf.AppSettings.Settings.Add("activarDepuracion", ActivarDepuracion.ToString());

      // The cast to int gives 0 or 1, the form the load's int.TryParse and IsDefined check expect.
      if (conf.AppSettings.Settings["tipoEnvioDepuracion"] != null)
        conf.AppSettings.Settings["tipoEnvioDepuracion"].Value = ((int)TipoEnvioDepuracion).ToString();
      else
        conf.AppSettings.Settings.Add("tipoEnvioDepuracion", ((int)TipoEnvioDepuracion).ToString());

      // ForceSave makes the section be written even when no value differs from the file.
      conf.AppSettings.SectionInformation.ForceSave = true;

      // A new file is written in full. An existing one is saved with only the modified parts,
      // which keeps its other sections.
      if (!conf.HasFile)
        conf.Save(ConfigurationSaveMode.Full);
      else
        conf.Save(ConfigurationSaveMode.Modified);

      // Refreshing after the save drops the cached section, so later reads through
      // ConfigurationManager see the new values.
      ConfigurationManager.RefreshSection("appSettings");
    }

    /// <summary>
    /// Protects the password for the current user (DPAPI) and returns it as Base64.
    /// </summary>
    private static string CifraPassword(string password)
    {
      // A null password stays null, so the key holds no value and reloads as null.
      if (password == null) return null;
      // Protection is tied to the current Windows user. The bytes are turned to UTF-8 before
      // protecting and to Base64 after, so the result fits in a text setting.
      return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
    }

    /// <summary>
    /// Reverses CifraPassword. A value that is not a protected one was saved as plain text by an
    /// earlier version and is read as it stands.
    /// </summary>
    private static string DescifraPassword(string valor)
    {
      try
      {
        // Steps run in reverse order of CifraPassword: Base64 decoding, then unprotecting for the
        // current user, then UTF-8 decoding.
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(valor), null, DataProtectionScope.CurrentUser));
      }
      catch (FormatException)
      {
        // The value is not Base64 at all, so it is taken as a plain-text password.
        return valor;
      }
      catch (CryptographicException)
      {
        // The value decodes as Base64 but cannot be unprotected for this user, so the stored text
        // is returned as it is.
        return valor;
      }
    }
  }
}
