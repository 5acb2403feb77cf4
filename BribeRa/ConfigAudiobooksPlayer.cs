/*
 * Keeps the player's user settings as static properties and persists them as appSettings keys in a
 * per-user config file under the local application data folder. LoadConfiguration runs once per
 * process. It seeds that file from the install directory's config when the file is missing, then
 * reads each key with its own default. SaveConfiguration loads first if needed, writes every
 * property back and saves the file. The recent-books list is held as one escaped string:
 * ItemReciente turns one entry into and out of a '|'-separated record, ItemRecienteCollection
 * joins records with ';', and AddItemReciente moves an entry to the front, caps the list and saves
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace BribeRa {
    public static class ConfigAudiobooksPlayer {


        /// <summary>
        /// One recent-book entry, stored as the record title|file|author|cd|totalCds. ToString and
        /// the string constructor read and write the same layout, except that a blank author is
        /// written back as "Anónimo".
        /// </summary>
        public class ItemReciente {
            public string Titulo { get; private set; }
            public string Autor { get; private set; }
            public int numCd { get; private set; }
            public int numTotalCds { get; private set; }
            public string Archivo { get; private set; }

            public ItemReciente(string titulo, string archivo, string autor, int numCd, int numTotalCds) {
                Titulo = titulo;
                Archivo = archivo;
                Autor = autor;
                this.numCd = numCd;
                this.numTotalCds = numTotalCds;
            }

            public ItemReciente(string it) {
                it = it.Replace("@@ptyc@@", ";");
                // Empty fields are kept, so a blank title or file does not shift the others.
                var items = it.Split(new[] { '|' }, StringSplitOptions.None);
                for (int n = 0; n < items.Length; n++)
                    items[n] = items[n].Replace("@@brv@@", "|");

                Titulo = items[0];
                Archivo = items[1];
                if (items.Length >= 3)
                    Autor = items[2];
                else Autor = null;

                if (items.Length >= 4)
                    numCd = int.Parse(items[3]);
                else numCd = 1;

                if (items.Length >= 5)
                    numTotalCds = int.Parse(items[4]);
                else numTotalCds = 1;
            }

            public override string ToString() {
                return Titulo.Replace(";", "@@ptyc@@").Replace("|", "@@brv@@") + "|" + Archivo.Replace(";", "@@ptyc@@").Replace("|", "@@brv@@") + "|" + (!string.IsNullOrWhiteSpace(Autor) ? Autor.Replace(";", "@@ptyc@@").Replace("|", "@@brv@@") : "Anónimo") + "|" + numCd.ToString() + "|" + numTotalCds.ToString();
            }

            /// <summary>
            /// Builds a collection from the stored list string; null, empty or whitespace input
            /// gives an empty collection. Empty segments from ";;" are dropped before parsing.
            /// Entries are de-duplicated by Archivo alone, keeping the first. After AddItemReciente
            /// the first is the most recent, so "T1|a.zip;T2|a.zip" yields only T1.
            /// </summary>
            public static ItemRecienteCollection GetItems(string items) {
                var result = new ItemRecienteCollection();
                // No repeat...
                var nombres = new List<string>();
                if (string.IsNullOrWhiteSpace(items)) return result;
                var sItems = items.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var sNextItem in sItems) {
                    var item = new ItemReciente(sNextItem);
                    if (nombres.Contains(item.Archivo)) continue;
                    result.Add(item);
                    nombres.Add(item.Archivo);
                }
                return result;
            }

        }



        /// <summary>
        /// The joined text is the same format GetItems reads back and the value saved under
        /// "archivosRecientes". An empty collection gives "".
        /// </summary>
        public class ItemRecienteCollection : List<ItemReciente> {
            public override string ToString() {
                return string.Join(";", this.Select(it => it.ToString()).ToArray());
            }
        }
        /// <summary>
        /// Backing store for the recent list in its escaped, joined form. Null means no list, and
        /// LoadConfiguration also stores null for a blank value.
        /// </summary>
        private static string _archivosRecientes = null;

        public static bool RecordarDonacion { get; set; }

        public static string UltimoDirectorioZip { get; set; }

        public static string UltimoDirectorioNcc { get; set; }

        public static string Idioma { get; set; }

        public static bool buscarActualizaciones { get; set; }
        public static bool buscarActualizacionesBeta { get; set; }
        public static string UltimaVersionAbierta { get; set; }
        public static int PidProcesoAutoupdater { get; set; }

        public static bool InicioPorPrimeraVez { get; set; }
        public static bool IniciarAlAbrir { get; set; }
        public static bool SeguirAlIndice { get; set; }
        public static bool MantenerPosicionAlEntrar { get; set; }

        public static int VelocidadPorDefecto { get; set; }

        public static bool ReproducirUltimoLibroAlAbrir { get; set; }


        public static string ArchivosRecientes {
            get { return _archivosRecientes; }
            private set {
                _archivosRecientes = value;

            }
        }

        /// <summary>
        /// Parses the stored string on every call, so each caller gets a new collection. Edits to
        /// it do not reach the stored list until a new string is assigned, as AddItemReciente does.
        /// </summary>
        public static ItemRecienteCollection GetItemsRecientes() {
            return ConfigAudiobooksPlayer.ItemReciente.GetItems(_archivosRecientes);
        }

        public static void AddItemReciente(ItemReciente it) {
            // The stored list is loaded first, so SaveConfiguration's own load cannot replace it.
            if (!_inicializada) LoadConfiguration();
            // Eliminar si ya existía...
            var items = GetItemsRecientes();
            // Matches on both file and title, while GetItems de-duplicates on file alone. An older
            // entry with the same file but another title therefore survives here and is dropped by
            // the next GetItems. The query is deferred, so each Any and First re-runs over the
            // shrinking list, and the loop stops once no match remains.
            var coincidentes = from iit in items
                               where iit.Archivo == it.Archivo && iit.Titulo == it.Titulo
                               select iit;

            while (coincidentes.Any()) {
                items.Remove(coincidentes.First());
            }

            // Insertar al frente de todos...
            items.Insert(0, it);
            // Eliminar los que excedan de 10
            if (items.Count() > 10)
                items.Remove(items.Last());

            // Guardar la cadena...
            _archivosRecientes = items.ToString();
            // Only the last, oldest entry is removed per call, so the limit of ten holds as long
            // as the stored list had at most ten. Saving writes the whole configuration, not only
            // the recent list.
            SaveConfiguration();
        }

        public static string NombreCompleto { get; set; }
        public static string Email { get; set; }

        /// <summary>
        /// Set only at the end of a load that did not throw. Once it is set, later
        /// LoadConfiguration calls return at once, so in-memory changes are not overwritten by the
        /// file.
        /// </summary>
        private static bool _inicializada = false;

        /// <summary>
        /// Both LoadConfiguration and SaveConfiguration map this same path. The install directory's
        /// config is only read when seeding this file.
        /// </summary>
        private static string GetConfigPath() {
            // Get Configuration from Accessible Directory...
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "calderel", "audiobooksPlayer", "AudiobooksPlayer.exe.config"
                );
        }

        /// <summary>
        /// Carga la configuración de usuario desde el archivo AudiobooksPlayer.Exe.Config.
        /// Requiere la clase ConfigurationManager.
        /// </summary>
        public static void LoadConfiguration() {
            // If an exception stopped an earlier load, the flag is still false and this call tries
            // again from the start.
            if (_inicializada) return;

            System.Configuration.Configuration configuracion = null;
            try {
                // Get Configuration from Accessible Directory...
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                // Case-insensitive search over the whole base directory path. If
                // "AudiobooksPlayer" appears nowhere in it, the install config is looked for in a
                // subfolder, so "C:\Apps\" becomes "C:\Apps\AudiobooksPlayer".
                if (dir.IndexOf("AudiobooksPlayer", StringComparison.InvariantCultureIgnoreCase) < 0) dir = Path.Combine(dir, "AudiobooksPlayer");

                // Directorio de Instalación.
                var path_config_base = Path.Combine(dir, "AudiobooksPlayer.Exe.Config");

                // Directorio del Usuario
                var path_config_user = GetConfigPath();

                ExeConfigurationFileMap map = new ExeConfigurationFileMap();

                // Copy the base is user not exists..
                if (File.Exists(path_config_base) && !File.Exists(path_config_user)) {
                    try {
                        string dir_config = Path.GetDirectoryName(path_config_user);
                        if (!Directory.Exists(dir_config)) Directory.CreateDirectory(dir_config);
                        File.Copy(path_config_base, path_config_user);
                    } catch { }
                }

                map.ExeConfigFilename = GetConfigPath();
                // A mapped file that does not exist yet marks the first start below (Mono's
                // HasFile is true even then, so the file itself is checked).
                configuracion = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            } catch (Exception) {
                // No se pudo inicializar la configuración y eso es muy grave...
                throw;
            }

            // True only when the configuration has no file behind it (an open that fails has thrown).
            InicioPorPrimeraVez = !File.Exists(configuracion.FilePath);
            // A missing or empty key gives true. Text that is not a boolean leaves
            // RecordarDonacion at its current value.
            if (configuracion.AppSettings.Settings["recordarDonacion"] == null || string.IsNullOrEmpty(configuracion.AppSettings.Settings["recordarDonacion"].Value)) {
                RecordarDonacion = true;
            } else {
                bool valor;
                if (bool.TryParse(configuracion.AppSettings.Settings["recordarDonacion"].Value, out valor))
                    RecordarDonacion = valor;
            }

            // The directories, language and last version are assigned only when a non-empty value
            // is stored; otherwise they keep what they already held.
            if (configuracion.AppSettings.Settings["ultimoDirectorioZip"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["ultimoDirectorioZip"].Value)) {
                UltimoDirectorioZip = configuracion.AppSettings.Settings["ultimoDirectorioZip"].Value;
            }

            if (configuracion.AppSettings.Settings["ultimoDirectorioNcc"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["ultimoDirectorioNcc"].Value)) {
                UltimoDirectorioNcc = configuracion.AppSettings.Settings["ultimoDirectorioNcc"].Value;
            }

			if (configuracion.AppSettings.Settings["idioma"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["idioma"].Value)) {
                Idioma = configuracion.AppSettings.Settings["idioma"].Value;
            }

			// bool.Parse accepts "True" or "False" in any case. Any other text throws
			// FormatException out of LoadConfiguration before _inicializada is set.
			if (configuracion.AppSettings.Settings["buscarActualizaciones"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["buscarActualizaciones"].Value)) {
				buscarActualizaciones = bool.Parse(configuracion.AppSettings.Settings["buscarActualizaciones"].Value);
			}

			if (configuracion.AppSettings.Settings["buscarActualizacionesBeta"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["buscarActualizacionesBeta"].Value)) {
				buscarActualizacionesBeta = bool.Parse(configuracion.AppSettings.Settings["buscarActualizacionesBeta"].Value);
			}

			if (configuracion.AppSettings.Settings["ultimaVersionAbierta"] != null && !string.IsNullOrEmpty(configuracion.AppSettings.Settings["ultimaVersionAbierta"].Value)) {
				UltimaVersionAbierta = configuracion.AppSettings.Settings["ultimaVersionAbierta"].Value;
			}

            int tmp;
			// Unlike the two keys above, an empty or non-numeric value here is skipped through
			// TryParse instead of throwing.
			if (configuracion.AppSettings.Settings["pidProcesoAutoupdater"] != null && configuracion.AppSettings.Settings["pidProcesoAutoupdater"].Value != null && Int32.TryParse(configuracion.AppSettings.Settings["pidProcesoAutoupdater"].Value, out tmp)) {
				PidProcesoAutoupdater = tmp;
			}

            bool out_bool;

			if (configuracion.AppSettings.Settings["iniciarAlAbrir"] != null && configuracion.AppSettings.Settings["iniciarAlAbrir"].Value != null && bool.TryParse(configuracion.AppSettings.Settings["iniciarAlAbrir"].Value, out out_bool)) {
				IniciarAlAbrir = out_bool;
			}

			if (configuracion.AppSettings.Settings["seguirAlIndice"] != null && configuracion.AppSettings.Settings["seguirAlIndice"].Value != null && bool.TryParse(configuracion.AppSettings.Settings["seguirAlIndice"].Value, out out_bool)) {
				SeguirAlIndice = out_bool;
			}

			if (configuracion.AppSettings.Settings["mantenerPosicionAlEntrar"] != null && configuracion.AppSettings.Settings["mantenerPosicionAlEntrar"].Value != null && bool.TryParse(configuracion.AppSettings.Settings["mantenerPosicionAlEntrar"].Value, out out_bool)) {
				MantenerPosicionAlEntrar = out_bool;
			}

			// A missing or unparsable speed becomes -1, which SaveConfiguration then writes back
			// as "-1".
			if (configuracion.AppSettings.Settings["velocidadPorDefecto"] != null && configuracion.AppSettings.Settings["velocidadPorDefecto"].Value != null && Int32.TryParse(configuracion.AppSettings.Settings["velocidadPorDefecto"].Value, out tmp)) {
				VelocidadPorDefecto = tmp;
			} else {
				VelocidadPorDefecto = -1;
			}

            // bool.TryParse returns false for a null value, so a key with no value also gives
            // false here.
            if (configuracion.AppSettings.Settings["reproducirUltimoLibroAlAbrir"] != null && bool.TryParse(configuracion.AppSettings.Settings["reproducirUltimoLibroAlAbrir"].Value, out out_bool))
                ReproducirUltimoLibroAlAbrir = out_bool;
            else
                ReproducirUltimoLibroAlAbrir = false;


            // A blank list becomes null, which GetItems treats as an empty collection.
            if (configuracion.AppSettings.Settings["archivosRecientes"] != null && !string.IsNullOrWhiteSpace(configuracion.AppSettings.Settings["archivosRecientes"].Value))
                ArchivosRecientes = configuracion.AppSettings.Settings["archivosRecientes"].Value;
            else
                ArchivosRecientes = null;

            // Unlike the other string keys, these take the stored value even when it is empty.
            if (configuracion.AppSettings.Settings["nombreCompleto"] != null)
                NombreCompleto = configuracion.AppSettings.Settings["nombreCompleto"].Value;

            if (configuracion.AppSettings.Settings["email"] != null)
                Email = configuracion.AppSettings.Settings["email"].Value;

            _inicializada = true;
        }

        /// <summary>
        /// Salva la configuración del usuario al archivo AudiobooksPlayer.Exe.Config.
        /// Requiere la clase ConfigurationManager.
        /// </summary>
        public static void SaveConfiguration() {
            // On the first call in a process, this load overwrites any properties set before it
            // with the values from the file.
            if (!_inicializada) LoadConfiguration();

            System.Configuration.Configuration configuracion = null;
            try {
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = GetConfigPath();
                configuracion = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            } catch (Exception) {
                // No se pudo inicializar la configuración y eso es muy grave...
                throw;
            }

            // Each key is updated in place when present and added otherwise, so a file that lacks
            // a key gains it on the next save.
            if (configuracion.AppSettings.Settings["recordarDonacion"] != null && configuracion.AppSettings.Settings["recordarDonacion"].Value != null) {
                configuracion.AppSettings.Settings["recordarDonacion"].Value = RecordarDonacion.ToString();
            } else {
                configuracion.AppSettings.Settings.Add("recordarDonacion", RecordarDonacion.ToString());
            }

            if (configuracion.AppSettings.Settings["ultimoDirectorioZip"] != null) {
                configuracion.AppSettings.Settings["ultimoDirectorioZip"].Value = UltimoDirectorioZip;
            } else {
                configuracion.AppSettings.Settings.Add("ultimoDirectorioZip", UltimoDirectorioZip);
            }

            if (configuracion.AppSettings.Settings["ultimoDirectorioNcc"] != null) {
                configuracion.AppSettings.Settings["ultimoDirectorioNcc"].Value = UltimoDirectorioNcc;
            } else {
                configuracion.AppSettings.Settings.Add("ultimoDirectorioNcc", UltimoDirectorioNcc);
            }

			if (configuracion.AppSettings.Settings["idioma"] != null) {
				configuracion.AppSettings.Settings["idioma"].Value = Idioma;
			} else {
				configuracion.AppSettings.Settings.Add("idioma", Idioma);
			}

			if (configuracion.AppSettings.Settings["buscarActualizaciones"] != null) {
				configuracion.AppSettings.Settings["buscarActualizaciones"].Value = buscarActualizaciones.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("buscarActualizaciones", buscarActualizaciones.ToString());
			}

			if (configuracion.AppSettings.Settings["buscarActualizacionesBeta"] != null) {
				configuracion.AppSettings.Settings["buscarActualizacionesBeta"].Value = buscarActualizacionesBeta.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("buscarActualizacionesBeta", buscarActualizacionesBeta.ToString());
			}

			if (configuracion.AppSettings.Settings["ultimaVersionAbierta"] != null) {
				configuracion.AppSettings.Settings["ultimaVersionAbierta"].Value = UltimaVersionAbierta;
			} else {
				configuracion.AppSettings.Settings.Add("ultimaVersionAbierta", UltimaVersionAbierta);
			}

			if (configuracion.AppSettings.Settings["pidProcesoAutoupdater"] != null) {
				configuracion.AppSettings.Settings["pidProcesoAutoupdater"].Value = PidProcesoAutoupdater.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("pidProcesoAutoupdater", PidProcesoAutoupdater.ToString());
			}

			if (configuracion.AppSettings.Settings["iniciarAlAbrir"] != null) {
				configuracion.AppSettings.Settings["iniciarAlAbrir"].Value = IniciarAlAbrir.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("iniciarAlAbrir", IniciarAlAbrir.ToString());
			}

			if (configuracion.AppSettings.Settings["seguirAlIndice"] != null) {
				configuracion.AppSettings.Settings["seguirAlIndice"].Value = SeguirAlIndice.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("seguirAlIndice", SeguirAlIndice.ToString());
			}

			if (configuracion.AppSettings.Settings["mantenerPosicionAlEntrar"] != null) {
				configuracion.AppSettings.Settings["mantenerPosicionAlEntrar"].Value = MantenerPosicionAlEntrar.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("mantenerPosicionAlEntrar", MantenerPosicionAlEntrar.ToString());
			}

			if (configuracion.AppSettings.Settings["velocidadPorDefecto"] != null) {
				configuracion.AppSettings.Settings["velocidadPorDefecto"].Value = VelocidadPorDefecto.ToString();
			} else {
				configuracion.AppSettings.Settings.Add("velocidadPorDefecto", VelocidadPorDefecto.ToString());
			}

            if (configuracion.AppSettings.Settings["reproducirUltimoLibroAlAbrir"] != null) {
                configuracion.AppSettings.Settings["reproducirUltimoLibroAlAbrir"].Value = ReproducirUltimoLibroAlAbrir.ToString();
            } else {
                configuracion.AppSettings.Settings.Add("reproducirUltimoLibroAlAbrir", ReproducirUltimoLibroAlAbrir.ToString());
            }

            if (configuracion.AppSettings.Settings["archivosRecientes"] != null) {
                configuracion.AppSettings.Settings["archivosRecientes"].Value = ArchivosRecientes;
            }
            else {
                configuracion.AppSettings.Settings.Add("archivosRecientes", ArchivosRecientes);
            }

            if (configuracion.AppSettings.Settings["nombreCompleto"] != null)
                configuracion.AppSettings.Settings["nombreCompleto"].Value = NombreCompleto;
            else
                configuracion.AppSettings.Settings.Add("nombreCompleto", NombreCompleto);

            if (configuracion.AppSettings.Settings["email"] != null)
                configuracion.AppSettings.Settings["email"].Value = Email;
            else
                configuracion.AppSettings.Settings.Add("email", Email);


            // Update...
            configuracion.AppSettings.SectionInformation.ForceSave = true;
            // A configuration with no file behind it is written in full, so every section reaches
            // the new file. Otherwise only modified sections are written, and ForceSave makes
            // appSettings count as modified even when its values did not change.
            if (!configuracion.HasFile) {
                configuracion.Save(ConfigurationSaveMode.Full);
            } else {
                configuracion.Save(ConfigurationSaveMode.Modified);
            }
            // Drops the cached appSettings section after the save, so later reads through
            // ConfigurationManager load the new values.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
