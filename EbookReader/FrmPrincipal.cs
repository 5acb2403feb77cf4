/*
 * Main reading window: it opens an EPUB, either from its path or by decrypting a .ltfl file, and
 * shows the whole book as one HTML document in the embedded editor. The index tree shows one flat
 * entry per content document. The current chapter is tracked by matching the sourceIndex of the
 * element under the caret against the sourceIndex of each chapter's separator element. AbreLibro
 * fills the per-book state (_libro, _rutaLibro, _sourceIndexCapitulos, the three range markers and
 * _nodoLeyendo), the navigation, bookmark and search handlers read it, and CierraLibro resets it.
 * Bookmarks and the last reading position are stored as sourceIndex values through BookmarkUtils,
 * while recent files and options go through ConfigEbookReader. The public IFormOperacionesWcf
 * members marshal onto the UI thread before touching the form.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using System.Collections.Generic;
using Calderel.BookFormats.Epub;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EbookReader.Clases;
using Calderel.Desktop.WcfLibrary.EbookReader;
using mshtml;
using Calderel;
using BribeRa;
using EbookReader.Exceptions;
using System.Collections;
using System.Runtime;
using System.Reflection;
using Newtonsoft.Json;
using System.Security;
using Calderel.Crypto;
using System.Diagnostics.Eventing.Reader;

namespace EbookReader {
    public partial class FrmPrincipal : Form, IFormOperacionesWcf {

        #region Constructor, eventos del Form y Controles
        /// <summary>
        /// The optional path is only stored here; FrmPrincipal_Shown opens it once the window is
        /// visible and the stored path is not blank.
        /// </summary>
        public FrmPrincipal(string rutaLibro = null) {
            InitializeComponent();
            if (rutaLibro != null) _rutaLibroArg = rutaLibro;

        }

        /// <summary>
        /// Prepares the settings database and checks that the program folder is writable before
        /// anything else. Either failure closes the form and returns, so no later step of this
        /// handler runs. Otherwise it registers the form, shows a placeholder index entry, loads
        /// the configuration and fills the recent-books menu.
        /// </summary>
        private void FrmPrincipal_Load(object sender, EventArgs e) {
            //comprobamos que exista una base de datos con marcadores y recientes.
            string dbModeloPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databaseEmpty.s3db");
            string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EbookReader.s3db");
            // The template database is copied only when the working database is missing and the
            // template exists. An existing database is never overwritten, and if both files are
            // missing nothing is copied here.
            if (!File.Exists(dbPath) && File.Exists(dbModeloPath)) {
                try {
                    File.Copy(dbModeloPath, dbPath);
                } catch (UnauthorizedAccessException) {
                    MessageBox.Show("Se produjo un error al copiar el modelo de base de datos al directorio de la aplicación. Parece que no tienes permisos para escribir en este directorio."
                        + Environment.NewLine +
                        "EbookReader necesita poder escribir en este directorio (" + Application.StartupPath + ")," +
                        ", ya que es una aplicación portable." + Environment.NewLine +
                        "Por favor, traslada esta aplicación a algún directorio en el que tengas derechos de escritura" +
                        ", o ejecuta el programa con privilegios de administrador.",
                        "Acceso de escritura denegado en el directorio actual", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Close followed by return ends Load at once, so nothing below runs on this
                    // failure.
                    this.Close();
                    return;
                }
            }
            //en caso de que no tengamos acceso de escritura al directorio actual, avisamos al usuario.
            if (!BribeRa.Funciones.HasWriteAccessToFolder(Application.StartupPath)) {
                // This check runs even when the database already existed, so a read-only program
                // folder is reported on every start and not only on the first.
                MessageBox.Show("No tienes permisos de escritura en el directorio en el que tienes EbookReader. Para que "+
                    " la aplicación funcione, deberas ejecutarla en un directorio en el que tengas permisos de escritura o bien, ejecutarla " +
                    "con privilegios de administrador.", "Permisos de escritura requeridos en el directorio actual", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                this.Close();
                return;
            }
            //registramos el servicio wcf IFormOperacionesWcf
            InfoEstatica.VentanaPrincipal = this;
            // InfoEstatica.VentanaPrincipal is set just above so the service side can reach this
            // form through IFormOperacionesWcf. The placeholder node keeps the tree non-empty and
            // selectable while no book is loaded.
            TvIndice.Focus();
            TvIndice.Nodes.Add(new TreeNode("Sin libro."));
            TvIndice.SelectedNode = TvIndice.Nodes[0];
            // The editor stays hidden until AbreLibro loads HTML into it; CierraLibro hides it
            // again.
            TxtHtmlContenido.Visible = false;
            ConfigEbookReader.LoadConfiguration();
            // First run only: a greeting, then an attempt to copy the name and email from the
            // shared Calderel configuration. Any exception there is swallowed, so a missing or
            // broken shared configuration does not stop start-up.
            if (ConfigEbookReader.InicioPorPrimeraVez) {
                MessageBox.Show("¡Bienvenido a EbookReader!" + Environment.NewLine +
                    "¡Importante! Esta es una versión beta. Por favor, si detectas algún error o comportamiento extraño, no dudes en escribirme a: soporte@lector.example para hacérmelo saber. " +
                    Environment.NewLine +
                    "Así mismo, recordarte que esta versión es 100% portable, por lo que si deseas conservar tus marcas y configuraciones al instalar la siguiente versión " +
                    "(con la anterior a la 0.8 no podrás pues el sistema de configuración ha cambiado), deberás copiar de tu anterior versión el archivo EbookReader.s3db " +
                    "a la carpeta de la nueva versión." + Environment.NewLine +
                    "¡Muchas gracias y que lo disfrutes!", "¡Bienvenido a EbookReader!",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                try {
                    ConfigCalderel.LoadConfiguration();
                    // The shared values are copied only when the shared configuration is not on
                    // its own first run.
                    if (ConfigCalderel.InicioPorPrimeraVez) return;
                    ConfigEbookReader.NombreCompleto = ConfigCalderel.Nombre;
                    ConfigEbookReader.Email = ConfigCalderel.Email;
                } catch (Exception) {
                }
            }
            // The recent-books menu is filled before Shown runs, because Shown may open its first
            // entry.
            CargaItemsRecientes();
        }

        /// <summary>
        /// Runs once the window is visible: the file-association check and the update check come
        /// first, then a book is opened. A path given at construction wins. Otherwise the first
        /// recent entry is opened, and only when the option is on and the list has items.
        /// </summary>
        private void FrmPrincipal_Shown(object sender, EventArgs e) {
            CompruebaSiEsPredeterminado();
            UpdateChecker.CheckUpdate();
            if (!string.IsNullOrWhiteSpace(_rutaLibroArg)) AbreLibro(_rutaLibroArg);
            else if (ConfigEbookReader.AbrirUltimoLibroAlEjecutar && MnuArchivoRecientes.DropDownItems.Count > 0) {
                // Each recent-books item carries its ConfigEbookReader.ItemReciente in Tag, set by
                // CargaItemsRecientes.
                ConfigEbookReader.ItemReciente it = MnuArchivoRecientes.DropDownItems[0].Tag as ConfigEbookReader.ItemReciente;
                AbreLibro(it.Archivo);
            }
        }

        /// <summary>
        /// Follows the .epub association through the registry: the default value of HKCR\.epub
        /// names a type key, and that key's shell\open\command default value holds the launch
        /// command. esPredeterminado ends true whenever any link in that chain is missing or the
        /// command starts another executable, and only then may the user be asked.
        /// </summary>
        private void CompruebaSiEsPredeterminado() {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".epub");
            bool esPredeterminado = false;
            string nombreAppActual = Application.ExecutablePath;
            if (key == null) {
                esPredeterminado = true;
            } else {
                object val = key.GetValue(null);
                if (val == null) {
                    esPredeterminado = true;
                    key.Close();
                } else { 
                    string defaultkey = val.ToString();
                    key.Close();
                    key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(defaultkey);
                    if (key == null) {
                        esPredeterminado = true;
                    } else {
                        Microsoft.Win32.RegistryKey key2 = key.OpenSubKey(@"shell\open\command");
                        if (key2 == null) {
                            esPredeterminado = true;
                        } else {
                            object val2 = key2.GetValue(null);
                            if (val2 == null) {
                                esPredeterminado = true;
                                key2.Close();
                            } else {
                                string sval2 = val2.ToString();
                                // Splitting on quotes with empty entries removed takes the first
                                // quoted token as the executable. For "C:\Apps\Reader.exe" "%1"
                                // the parts are C:\Apps\Reader.exe, a space and %1, so part 0 is
                                // compared with the running executable's path using an ordinal,
                                // case-sensitive != test. An unquoted command gives the whole
                                // string as part 0, which does not match.
                                string pathAppPredeterminada = sval2.Split(new char[] { '"' }, StringSplitOptions.RemoveEmptyEntries)[0];
                                if (pathAppPredeterminada != nombreAppActual) esPredeterminado = true;
                                key2.Close();
                            }
                        }
                    }
                    key.Close();
                }
            }
            // The question is shown only when the association is not this program and the user has
            // not turned the question off.
            if (esPredeterminado && ConfigEbookReader.PreguntarSiPredeterminar) {
                FrmPreguntaPredeterminar pregunta = new FrmPreguntaPredeterminar();
                pregunta.TextoPregunta = "Actualmente EbookReader no es el programa predeterminado para abrir libros en formato Epub. ¿Deseas convertirlo en el programa predeterminado ahora?";
                DialogResult respuesta = pregunta.ShowDialog();
                if (respuesta == DialogResult.OK) {
                    //inicio el proceso para establecerlo como predeterminado.
                    try {
                        // Any earlier ebookReaderFiles tree is deleted first so the type key is
                        // rebuilt from scratch. The open command is then written with the
                        // executable and %1 both quoted, and .epub's default value is pointed at
                        // that type. Writing under HKEY_CLASSES_ROOT usually needs administrator
                        // rights, which is what the catch-all message tells the user.
                        Microsoft.Win32.RegistryKey keyEliminar = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("ebookReaderFiles");
                        if (keyEliminar != null) {
                            keyEliminar.Close();
                            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree("ebookReaderFiles");
                        }
                        key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"ebookReaderFiles\shell\open\command");
                        key.SetValue(null, "\"" + Application.ExecutablePath + "\" \"%1\"", Microsoft.Win32.RegistryValueKind.String);
                        key.Close();
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".epub", true);
                        if (key == null) key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".epub");
                        key.SetValue(null, "ebookReaderFiles");
                        key.Close();
                    } catch (Exception) {
                        MessageBox.Show("Se produjo un error al guardar este programa como el programa predeterminado para abrir archivos epub. Asegúrate de que tienes derechos de administrador en este equipo e inténtalo de nuevo.",
                            "¡Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // The do-not-ask-again choice is saved whichever button closed the dialog.
                if (pregunta.NoPreguntarMas) {
                    ConfigEbookReader.PreguntarSiPredeterminar = false;
                }
            }
        }

        #region Recientes
        /// <summary>
        /// Rebuilds the recent-books submenu from the stored list on every call. A null list
        /// disables the submenu. Otherwise each item gets a 1-based number and is labelled "title,
        /// de author", "title, de Autor desconocido" when there is no author, or the file path when
        /// there is no title; the stored record goes in Tag.
        /// </summary>
        private void CargaItemsRecientes() {
            ConfigEbookReader.ItemRecienteCollection itemsRecientes = ConfigEbookReader.GetItemsRecientes();
            MnuArchivoRecientes.DropDownItems.Clear();
            if (itemsRecientes == null) {
                MnuArchivoRecientes.Enabled = false;
            } else {
                ConfigEbookReader.ItemReciente re = null;
                for (int i = 0; i < itemsRecientes.Count; i++) {
                    re = itemsRecientes[i];
                    string titulo;
                    if (!string.IsNullOrWhiteSpace(re.Titulo) && !string.IsNullOrWhiteSpace(re.Autor))
                        titulo = string.Format("{0}, de {1}", re.Titulo, re.Autor);
                    else if (!string.IsNullOrWhiteSpace(re.Titulo) && string.IsNullOrWhiteSpace(re.Autor))
                        titulo = string.Format("{0}, de {1}", re.Titulo, "Autor desconocido");
                    else titulo = re.Archivo;
                    ToolStripMenuItem it = new ToolStripMenuItem((i + 1).ToString() + ". " + titulo);
                    it.Tag = re;
                    // The open book's entry is checked, matched on the first title and first
                    // creator when the record has both, else on the file path.
                    // MnuArchivoRecientes_DropDownItemClicked uses that mark to avoid reopening
                    // the same book.
                    if (this._libro != null) {
                        if (!string.IsNullOrWhiteSpace(re.Titulo)
                            && !string.IsNullOrWhiteSpace(re.Autor)
                            && this._libro.Title.Any() && this._libro.Creator.Any()
                            && re.Autor == _libro.Creator[0] && re.Titulo == _libro.Title[0])
                            it.Checked = true;
                        else if (!string.IsNullOrWhiteSpace(re.Archivo) && re.Archivo == _rutaLibro) it.Checked = true;
                    }

                    MnuArchivoRecientes.DropDownItems.Add(it);
                }
            }
        }
        #endregion
        /// <summary>
        /// Right-button clicks and clicks reported with a count other than one are ignored; any
        /// other click jumps to the node's chapter.
        /// </summary>
        private void TvIndice_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            if (e.Button == MouseButtons.Right || e.Clicks != 1) return;
            VeAPosicionNodo(e.Node);
        }
        /// <summary>
        /// Index-tree keys, active only while a book is open: F6 moves focus to the text, Enter
        /// jumps to the selected entry, and Ctrl+PageUp or Ctrl+PageDown steps to the previous or
        /// next chapter. Each key acted on is marked handled so the tree does not also process it.
        /// </summary>
        private void TvIndice_KeyDown(object sender, KeyEventArgs e) {
            if (this._libro == null) return;
            if (e.KeyCode == Keys.F6) {
                e.Handled = true;
                TxtHtmlContenido.Focus();
            } else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) {
                TreeNode selNode = TvIndice.SelectedNode;
                e.Handled = true;
                VeAPosicionNodo(selNode);
            } else if ((e.KeyCode == Keys.PageDown || e.KeyCode == Keys.PageUp) && e.Control) {
                if (e.KeyCode == Keys.PageUp) this.IrACapituloAnterior();
                else this.IrACapituloSiguiente();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The Enter character that follows the KeyDown handling is swallowed too, so the tree
        /// receives no key press for it.
        /// </summary>
        private void TvIndice_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r' || e.KeyChar == '\n') e.Handled = true;
        }

        /// <summary>
        /// Order matters here. Settings are saved first, and a failure is shown and reported but
        /// does not stop closing. The book is then closed with its last position saved while the
        /// browser document still exists. Only after that are the browser and the editor disposed.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            try {
                ConfigEbookReader.SaveConfiguration();
            } catch (Exception ex) {
                MessageBox.Show("Error al guardar tu configuración.", "¡Error!",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Funciones.RealizarEnvioException(ex, "Error al guardar la configuración del usuario.",
                    ConfigEbookReader.NombreCompleto, ConfigEbookReader.Email, false);
            }
            // eliminaItemsIndice is false because the index of a closing window does not need
            // resetting.
            this.CierraLibro(false, true);
            TxtHtmlContenido.WebBrowserControl.Dispose();
            TxtHtmlContenido.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Handles both F6 and Tab inside the editor. The editor is disabled so it lets go of
        /// focus, and focus moves to the index. After about 200 ms spent awaiting a background
        /// sleep, during which the UI thread keeps running, the editor is enabled again.
        /// </summary>
        private async void VuelveAIndiceDesdeEditor(object sender, EventArgs e) {
            TxtHtmlContenido.Enabled = false; //damos ocasión a que el foco salga del editor
            TvIndice.Focus();
            TvIndice.Select();
            await TaskEx.Run(() => Thread.Sleep(200));
            TxtHtmlContenido.Enabled = true;
        }

        #endregion
        #region Acciones de la barra de menús
        private void MnuArchivoSalir_Click(object sender, EventArgs e) {
            this.Close();
        }
        /// <summary>
        /// Shows a single-file picker filtered to .epub. Cancel changes nothing; any other result
        /// passes the chosen path to AbreLibro, which also handles the case where it is the book
        /// already open.
        /// </summary>
        private void MnuArchivoAbrir_Click(object sender, EventArgs e) {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Archivos epub (*.epub)|*.epub";
            ofd.Title = "Abrir libro en formato epub";
            ofd.ValidateNames = true;
            ofd.ShowReadOnly = false;
            ofd.ShowHelp = false;
            ofd.Multiselect = false;
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            DialogResult res = ofd.ShowDialog();
            if (res == DialogResult.Cancel) return;

            this.AbreLibro(ofd.FileName);
        }
        /// <summary>
        /// Records the activation for EstaActivado and gives focus back to the editor when a book
        /// is open and the editor already contains the focus.
        /// </summary>
        private void FrmPrincipal_Activated(object sender, EventArgs e) {
            if (this._libro != null && TxtHtmlContenido.ContainsFocus) TxtHtmlContenido.Focus();
            this._estoyActivado = true;
        }

        private void MnuNavegacionCapAnterior_Click(object sender, EventArgs e) {
            this.IrACapituloAnterior();
        }

        private void MnuNavegacionCapSiguiente_Click(object sender, EventArgs e) {
            this.IrACapituloSiguiente();
        }
        #endregion

        /// <summary>
        /// Dispatches shortcuts that the embedded browser reports instead of the form's menus.
        /// Ctrl+A here opens a file, like the menu shortcut, rather than selecting text. The Ctrl+A
        /// branch requires Shift to be up, so Ctrl+Shift+A falls through to adding a bookmark. F3
        /// without Ctrl or Alt repeats the last search.
        /// </summary>
        private void TxtHtmlContenido_KeyPressedInBrowser(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.PageDown && e.Control) {
                IrACapituloSiguiente();
                e.Handled = true;
            } else if (e.KeyCode == Keys.PageUp && e.Control) {
                IrACapituloAnterior();
                e.Handled = true;
            } else if (!e.Alt && !e.Shift && e.Control && e.KeyCode == Keys.A) {
                MnuArchivoAbrir_Click(sender, EventArgs.Empty);
                e.Handled = true;
            } else if (e.Control && e.Shift && !e.Alt && e.KeyCode == Keys.A) {
                CtContenidoAgregarMarcador_Click(this, EventArgs.Empty);
                e.Handled = true;
            } else if (e.Control && !e.Shift && !e.Alt && e.KeyCode == Keys.M) {
                MnuMarcadoresEditar_Click(sender, EventArgs.Empty);
                e.Handled = true;
            } else if (!e.Alt && !e.Shift && e.Control && e.KeyCode == Keys.B) {
                MnuEdicionBuscar_Click(this, EventArgs.Empty);
                e.Handled = true;
            } else if (e.KeyCode == Keys.F3 && !e.Control && !e.Alt) {
                MnuEdicionBuscarSiguiente_Click(sender, EventArgs.Empty);
                e.Handled = true;
            }
        }

        #region Funciones para ver y marcar posiciones
        /// <summary>
        /// Scans every element of the document in order (doc.all) for the one whose sourceIndex
        /// equals the stored value, so the cost grows with the size of the book. If no element has
        /// that value, the caret does not move and no sound plays.
        /// </summary>
        private void VeASourceIndex(long sourceIndex, bool desdeFormMarcadores = false) {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            List<IHTMLElement> elementosDoc = doc.all.Cast<IHTMLElement>().ToList();
            IHTMLElement el = elementosDoc.FirstOrDefault(new Func<IHTMLElement, bool>((iel) => iel.sourceIndex == sourceIndex));
            if (el != null) {
                VeAPosicion(el, desdeFormMarcadores);
            }
        }

        /// <summary>
        /// Public entry point for bookmark jumps. With desdeFormMarcadores true the caret moves,
        /// but the editor is not focused.
        /// </summary>
        public void VeAMarcador(Bookmark b, bool desdeFormMarcadores = false) {
            VeASourceIndex(b.SourceIndex, desdeFormMarcadores);
        }

        /// <summary>
        /// Keeps the current-chapter state in step with the caret. The caret's screen point is
        /// turned into the element under it, and that element's sourceIndex is matched against the
        /// chapter starts gathered by AbreLibro. When the chapter changes, it updates the range
        /// fields, plays the page sound unless a book is loading, selects the chapter's tree node
        /// and sets the window title. VeAPosicionNodo also calls it directly after moving the
        /// caret.
        /// </summary>
        private async void TxtHtmlContenido_TextSelectionChanged(object sender, EventArgs e) {
            //cada vez que el evento se lanza, obtenemos el capítulo al que pertenece el nuevo cursor.
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IDisplayServices ids = doc as IDisplayServices;
            IHTMLCaret caret = null;
            ids.GetCaret(out caret);
            tagPOINT point;
            caret.GetLocation(out point, 1);
            IHTMLElement el = doc.elementFromPoint(point.x, point.y);
            // When no element is under the caret point, it beeps and leaves the chapter state as
            // it was.
            if (el == null) {
                SystemSounds.Beep.Play();
                return;
            }
            // Fast path: an element strictly between the current chapter's start and the next
            // chapter's start stays in the same chapter, so nothing needs recomputing.
            if (this._sourceIndexCapituloSeleccionado >= 0 && _sourceIndexSiguienteCapitulo >= 0 &&
                el.sourceIndex > this._sourceIndexCapituloSeleccionado && el.sourceIndex < this._sourceIndexSiguienteCapitulo)
                return;
            var iniciosCaps = _sourceIndexCapitulos.Values;
            // menor is the first value in the dictionary, which AbreLibro filled in the order
            // getElementsByName returned the separators.
            var menor = iniciosCaps.First();
            KeyValuePair<string, int> entrada;
            // There are three cases. An element before the first start maps to the first chapter,
            // one beyond the last anchor's index maps to the last chapter, and anything else goes
            // to the chapter with the largest start below the element. With starts c1=10, c2=50
            // and c3=120 and an element at 75, the starts below 75 are 50 and 10, so c2 is chosen
            // and the next start becomes 120.
            if (el.sourceIndex < menor) {
                entrada = _sourceIndexCapitulos.First();
            } else if (el.sourceIndex > this._sourceIndexFinLibro) {
                entrada = _sourceIndexCapitulos.Last();
            } else {
                entrada =
                    this._sourceIndexCapitulos.OrderByDescending(ientr => ientr.Value).FirstOrDefault(
                    ientr => ientr.Value < el.sourceIndex);
            }
            // When no start lies below the element, FirstOrDefault returns a default pair whose
            // Key is null, and nothing changes.
            if (entrada.Key == null) {
                return;
            }
            string idCap = entrada.Key;
            // When the chapter is unchanged there is no sound and no tree or title update.
            if (_idCapituloSeleccionado == idCap) return;
            _idCapituloSeleccionado = idCap;
            this._sourceIndexCapituloSeleccionado = entrada.Value;

            // The next chapter's start is the smallest start above the current one. The last
            // chapter uses the end-of-book index instead, so the fast path above also covers it.
            var entradaSiguiente =
                    this._sourceIndexCapitulos.OrderBy(ientr => ientr.Value).FirstOrDefault(ientr => ientr.Value > entrada.Value);
            if (entradaSiguiente.Key != null) {
                this._sourceIndexSiguienteCapitulo = entradaSiguiente.Value;
            } else {
                this._sourceIndexSiguienteCapitulo = this._sourceIndexFinLibro;
            }
            // _cargandoLibro suppresses the page-turn sound while AbreLibro is still setting up
            // the document.
            if (!_cargandoLibro) ReproduceSonido(Sonidos.PasarPagina);
            await TaskEx.Run(() => Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
            // The node is looked up by Name, which CargaNavPoints set from the same chapter id.
            // Find searches every level, and [0] takes the first match.
            TreeNode nodoNew = TvIndice.Nodes.Find(idCap, true)[0];
            TvIndice.SelectedNode = nodoNew;
            nodoNew.EnsureVisible();
            // When the test call returns 0, the editor is focused only if the browser does not
            // already hold the focus; for any other result the editor is focused unconditionally.
            if (BribeRa.Funciones.nvdaController_testIfRunning() == 0) {
                if (!this.TxtHtmlContenido.WebBrowserControl.ContainsFocus) TxtHtmlContenido.Focus();
            } else {
                this.TxtHtmlContenido.Focus();
            }
            _nodoLeyendo = nodoNew;
            // The window title is the chapter title, then the book's first title, then the
            // application name.
            this.Text = nodoNew.Text + " - " + _libro.Title[0] + "-\tEbookReader";
        }

        /// <summary>
        /// Uses the same caret-to-element lookup as TxtHtmlContenido_TextSelectionChanged and
        /// returns that element's sourceIndex, or -1 when no element is under the caret. Bookmarks
        /// and the saved last position store this value.
        /// </summary>
        private int GetSourceIndexActual() {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;

            IDisplayServices ids = doc as IDisplayServices;
            IHTMLCaret caret = null;
            ids.GetCaret(out caret);
            tagPOINT point;
            caret.GetLocation(out point, 1);
            IHTMLElement el = doc.elementFromPoint(point.x, point.y);
            if (el == null) return -1;
            return el.sourceIndex;
        }

        private void TxtHtmlContenido_EditorLoaded(object sender, EventArgs e) {

        }

        #endregion

        #region Funciones para cargar datos en el TreeView

        /// <summary>
        /// Fills the index tree from a NavPoint list, one node per entry. Tag holds the NavPoint,
        /// and Name holds the chapter id that VeAPosicionNodo and
        /// TxtHtmlContenido_TextSelectionChanged use to find elements and nodes. After
        /// ReestructuraNavPointsConContenidos no entry has children, so the tree AbreLibro builds
        /// is flat. The tree is hidden while it fills, and the first node becomes both the selected
        /// node and the one being read.
        /// </summary>
        private void CargaNavPoints(List<NavPoint> nps, TreeNode ndPadre = null) {


            //si ya hay información en el TreeView, la eliminamos.
            TvIndice.Nodes.Clear();
            TvIndice.Visible = false;
            foreach (NavPoint np in nps) {
                //obtenemos el id del capítulo. Para ello, usaremos el fileName del ContentData.
                //si hay una '/', usaremos solo lo que hay detrás.
                TreeNode nd = new TreeNode(np.Title);
                nd.Tag = np;
                nd.Name = GetIdCapitulo(np.ContentData.FileName);
                if (np.Children.Any()) CargaNavPoints(np.Children, nd);
                if (ndPadre != null) ndPadre.Nodes.Add(nd);
                else TvIndice.Nodes.Add(nd);
            }
            TvIndice.SelectedNode = TvIndice.Nodes[0];
            _nodoLeyendo = TvIndice.Nodes[0];
            TvIndice.Visible = true;
        }
        /// <summary>
        /// Sums offsetLeft up the offsetParent chain to get the element's horizontal position in
        /// document coordinates. An element at 8 inside a parent at 20 inside a body at 0 gives 28.
        /// </summary>
        private int getXoffset(IHTMLElement el) {
            int x = el.offsetLeft;
            IHTMLElement parentEl = el.offsetParent;
            while (parentEl != null) {
                x += parentEl.offsetLeft;
                parentEl = parentEl.offsetParent;
            }
            return x;
        }

        /// <summary>
        /// Managed HtmlElement form of the same sum, using OffsetRectangle.Left at each level.
        /// </summary>
        private int getXoffset(HtmlElement el) {
            int x = el.OffsetRectangle.Left;
            HtmlElement parentEl = el.OffsetParent;
            while (parentEl != null) {
                x += parentEl.OffsetRectangle.Left;
                parentEl = parentEl.OffsetParent;
            }
            return x;
        }

        /// <summary>
        /// Vertical counterpart for HtmlElement, summing OffsetRectangle.Top up the offsetParent
        /// chain.
        /// </summary>
        private int getYoffset(HtmlElement el) {
            int y = el.OffsetRectangle.Top;
            HtmlElement parentEl = el.OffsetParent;
            while (parentEl != null) {
                y += parentEl.OffsetRectangle.Top;
                parentEl = parentEl.OffsetParent;
            }
            return y;
        }

        /// <summary>
        /// Vertical counterpart for the COM IHTMLElement, summing offsetTop up the offsetParent
        /// chain.
        /// </summary>
        private int getYoffset(IHTMLElement el) {
            int y = el.offsetTop;
            IHTMLElement parentEl = el.offsetParent;
            while (parentEl != null) {
                y += parentEl.offsetTop;
                parentEl = parentEl.offsetParent;
            }
            return y;
        }

        /// <summary>
        /// Jumps to the chapter of an index node. It finds the element whose id is the chapter id,
        /// scrolls the window to that element's document coordinates, puts the caret there and
        /// shows it. It then calls TxtHtmlContenido_TextSelectionChanged so the tree, range fields
        /// and title follow. A node without a NavPoint tag, such as the placeholder, does nothing,
        /// and a missing element beeps.
        /// </summary>
        private async void VeAPosicionNodo(TreeNode nd) {
            if (nd.Tag == null) return;
            NavPoint np = nd.Tag as NavPoint;
            ContentData cd = np.ContentData;
            string idCapitulo = GetIdCapitulo(cd.FileName);
            HtmlDocument doc = TxtHtmlContenido.WebBrowserControl.Document;
            // The element is fetched twice from the same id. The managed HtmlElement drives the
            // offset sums and the null check, while the COM IHTMLElement anchors moveToPoint.
            // Navigation therefore only works when the document has elements whose ids match what
            // GetIdCapitulo builds.
            HtmlElement el = doc.GetElementById(idCapitulo);
            HTMLDocument domDoc = (HTMLDocument)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLElement hel = ((DispHTMLDocument)domDoc).getElementById(idCapitulo);
            if (el == null) {
                SystemSounds.Beep.Play();
                return;
            }

            int offsetTeorico = this.getXoffset(el);
            int offsetTeoricoY = this.getYoffset(el);
            this.TxtHtmlContenido.WebBrowserControl.Document.Window.ScrollTo(offsetTeorico, offsetTeoricoY);

            //hacemos un caretMove hasta el nuevo lugar.
            IHTMLDocument2 mydom = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IDisplayServices ids = mydom as IDisplayServices;
            IMarkupServices imarks = mydom as IMarkupServices;
            //now, move the caret to the destination location
            IHTMLCaret caret = null;
            IDisplayPointer pointer = null;

            tagPOINT punto;
            punto = new tagPOINT();
            punto.x = offsetTeorico;
            punto.y = offsetTeoricoY;

            ids.CreateDisplayPointer(out pointer);
            uint edge;
            // The point is read in content coordinates relative to that element, and the display
            // pointer positions the caret. The caret is then copied back into the display pointer
            // and a markup pointer before scrollIntoView brings it into view.
            pointer.moveToPoint(punto, _COORD_SYSTEM.COORD_SYSTEM_CONTENT, hel, 0, out edge);

            ids.GetCaret(out caret);
            caret.MoveCaretToPointerEx(pointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_SAME);
            caret.Show(1);
            caret.MoveDisplayPointerToCaret(pointer);

            IMarkupPointer markpointer = null;
            imarks.CreateMarkupPointer(out markpointer);
            caret.MoveMarkupPointerToCaret(markpointer);
            caret.scrollIntoView();

            // Called directly so the chapter state, tree selection and title are updated right
            // after the programmatic caret move.
            this.TxtHtmlContenido_TextSelectionChanged(this, EventArgs.Empty);
            if (!this._cargandoLibro) TxtHtmlContenido.Focus();

            // Pressing Right then Left moves the caret one step away and back, so the browser sees
            // ordinary caret keystrokes at the new place.
            if (this.usarSendKeys) {
                await TaskEx.Run(() => Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                SendKeys.SendWait("{RIGHT}");
                SendKeys.SendWait("{LEFT}");
            }

        }

        private async void VeAPosicion(int x, int y) {
            HtmlDocument doc = TxtHtmlContenido.WebBrowserControl.Document;

            IHTMLDocument2 mydom = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IDisplayServices ids = mydom as IDisplayServices;
            HTMLDocument domDoc = (HTMLDocument)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLElement bodyElement = domDoc.body;
            //now, move the caret to the destination location
            IHTMLCaret caret = null;
            IDisplayPointer pointer = null;

            tagPOINT punto;
            punto = new tagPOINT();
            punto.x = x;
            punto.y = y;

            ids.CreateDisplayPointer(out pointer);
            TxtHtmlContenido.WebBrowserControl.Document.Window.ScrollTo(x,y);
            uint edge;
            pointer.moveToPoint(punto, _COORD_SYSTEM.COORD_SYSTEM_CONTENT, bodyElement, 0, out edge);

            ids.GetCaret(out caret);
            caret.MoveCaretToPointerEx(pointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_SAME);
            caret.Show(1);

            if (!this._cargandoLibro) TxtHtmlContenido.Focus();
            if (this.usarSendKeys) {
                await TaskEx.Run(() => System.Threading.Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                SendKeys.SendWait("{RIGHT}");
                SendKeys.SendWait("{LEFT}");
            }

        }

        /// <summary>
        /// Element-based variant used by bookmark jumps. It runs the same scroll-and-caret sequence
        /// as VeAPosicionNodo anchored on the given element, but does not call chapter detection
        /// itself. It skips focusing the editor when called from the bookmarks form, beeps on a
        /// null element, and waits 300 ms before the key nudge.
        /// </summary>
        private async void VeAPosicion(IHTMLElement el, bool desdeFormMarcadores = false) {
            if (el == null) {
                SystemSounds.Beep.Play();
                return;
            }
                int offsetTeorico = this.getXoffset(el);
                int offsetTeoricoY = this.getYoffset(el);
                this.TxtHtmlContenido.WebBrowserControl.Document.Window.ScrollTo(offsetTeorico, offsetTeoricoY);
                //hacemos un caretMove hasta el nuevo lugar.
                IHTMLDocument2 mydom = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
                IDisplayServices ids = mydom as IDisplayServices;
                //now, move the caret to the destination location
                IHTMLCaret caret = null;
                IDisplayPointer pointer = null;

                tagPOINT punto;
                punto = new tagPOINT();
                punto.x = offsetTeorico;
                punto.y = offsetTeoricoY;

                ids.CreateDisplayPointer(out pointer);
                uint edge;
                pointer.moveToPoint(punto, _COORD_SYSTEM.COORD_SYSTEM_CONTENT, el, 0, out edge);

                ids.GetCaret(out caret);
                caret.MoveCaretToPointerEx(pointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_SAME);
                caret.Show(1);
                if (!desdeFormMarcadores) TxtHtmlContenido.Focus();
                if (this.usarSendKeys) {
                    await TaskEx.Run(() => System.Threading.Thread.Sleep(300)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                    SendKeys.SendWait("{RIGHT}");
                    SendKeys.SendWait("{LEFT}");
                }

            

        }

        #region Abrir y cerrar libros

        /// <summary>
        /// Closes the current book and resets every piece of per-book state to its no-book value;
        /// it does nothing when no book is open. When asked, it first stores the caret position as
        /// the book's last-position bookmark, but only if an element is under the caret. With
        /// eliminaItemsIndice set, the tree goes back to the single placeholder node.
        /// </summary>
        public void CierraLibro(bool eliminaItemsIndice, bool guardaUltimaPosicionAlCerrar = true) {
            if (_libro == null) return;
            if (guardaUltimaPosicionAlCerrar) {
                Bookmark b = new Bookmark();
                b.SourceIndex = GetSourceIndexActual();
                if (b.SourceIndex >= 0) { //sólo vemos el caso en que el sourceIndex sea positivo (tiene asignado un capítulo)
                    b.Capitulo = TvIndice.SelectedNode.Text;
                    b.Identificador = _libro.GetIdParaBookmark();
                    b.Name = BookmarkUtils.NOMBRE_ULTIMA_POSICION;
                    BookmarkUtils.AddBookmark(b);
                }
            }

            _idCapituloSeleccionado = null;
            _libro = null;
            // A new dictionary is assigned, ready for AbreLibro to fill with the next book's
            // chapter starts.
            _sourceIndexCapitulos = new Dictionary<string, int>();
            _nodoLeyendo = null;
            // All three range markers return to -1, which the fast path in
            // TxtHtmlContenido_TextSelectionChanged treats as unset.
            _sourceIndexCapituloSeleccionado = this._sourceIndexSiguienteCapitulo
                = this._sourceIndexFinLibro = -1;
            this._todosNavPointsSinAnidar = null;
            this._rutaLibro = null;
            // An empty document replaces the book so none of the old content stays in the hidden
            // editor.
            TxtHtmlContenido.InnerHTML = "<html><head></head><body></body></html>";
            TxtHtmlContenido.Visible = false;
            if (eliminaItemsIndice) {
                TvIndice.Visible = false;
                while (TvIndice.Nodes != null && TvIndice.Nodes.Count > 0) TvIndice.Nodes[0].Remove();
                TvIndice.Nodes.Add(new TreeNode("Sin libro."));
                TvIndice.SelectedNode = TvIndice.Nodes[0];
                TvIndice.Visible = true;
            }
        }
        /// <summary>
        /// Delegate used by AbreLibro to call itself again on the UI thread.
        /// </summary>
        private delegate void InvokeWithString(string s);
        // abre y carga un libro epub a partir de una variable de tipo string.
        public async void AbreLibro(string rutaLibro) {
            // Calls from other threads are marshalled to the UI thread with a blocking Invoke and
            // then return, so all the real work happens in the UI-thread call.
            if (this.InvokeRequired) {
                this.Invoke(new InvokeWithString(AbreLibro), new object[] { rutaLibro });
                return;
            }
            try {
                // A missing file throws here and is handled by the catch below like any other load
                // failure. Opening the path that is already open returns without changes.
                if (!File.Exists(rutaLibro)) throw new FileNotFoundException("No se encontró el libro en la ruta especificada.");
                if (rutaLibro == _rutaLibro) return;
                // Set before any document work so chapter changes raised during loading play no
                // sound and do not take focus. It is cleared after the initial caret setup.
                this._cargandoLibro = true;
                //si ya hay un libro cargado, antes de cargar el nuevo, eliminamos el
                //ya existente.
                if (_libro != null) {
                    // The old book is closed, with its last position saved, before the new one
                    // replaces it.
                    this.CierraLibro();
                }
                //cargamos el libro.
                if (Path.GetExtension(rutaLibro).Equals(".ltfl", StringComparison.InvariantCultureIgnoreCase)) {
                    // .ltfl files are encrypted books. An embedded resource is decrypted with a
                    // built-in key to obtain a password, that password decrypts the file's bytes,
                    // and the result is parsed as an EPUB from memory. Any other extension is
                    // parsed directly from the path.
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    string txtDatos;
                    using (Stream stream = myAssembly.GetManifestResourceStream("EbookReader.Resources.traducciones.txt")) {
                        using (StreamReader sr = new StreamReader(stream)) {
                            txtDatos = sr.ReadToEnd();
                        }
                    }
                    SecureString ss = new SecureString();
                    foreach (char c in "CLAVE_RECURSO_PLACEHOLDER") {
                        ss.AppendChar(c);
                    }
                    txtDatos = Crypto.DecryptStringAES(txtDatos, ss);
                    // The same SecureString is cleared and reused to hold the decrypted password
                    // for the second decryption.
                    ss.Clear();
                    foreach (char i in txtDatos) {
                        ss.AppendChar(i);
                    }

                    //plain text de password ahora en ss
                    byte[] epubBytes = Crypto.DecryptBinaryAES(File.ReadAllBytes(rutaLibro), ss);
                    MemoryStream ms = new MemoryStream(epubBytes);
                    this._libro = new Epub(ms);


                } else {
                    this._libro = new Epub(rutaLibro);
                }
                //asignamos la ruta del libro.
                _rutaLibro = rutaLibro;

                // This must run before CargaNavPoints, because it replaces the TOC with one flat
                // entry per content document, which is what the tree shows and what chapter lookup
                // expects.
                ReestructuraNavPointsConContenidos(this._libro);

                //ponemos los datos del TOC en el árbol del formulario.
                CargaNavPoints(this._libro.TOC, null);


                //cargamos el contenido del libro en el editor de texto HTML
                TvIndice.SelectedNode = TvIndice.Nodes[0];
                // The whole book is rendered as one HTML document, and the index and chapter
                // tracking work on sourceIndex values within it.
                string htmlLibro = _libro.GetContentAsHtml();
                if (!TxtHtmlContenido.Visible) TxtHtmlContenido.Visible = true;
                TxtHtmlContenido.InnerHTML = htmlLibro;
                HTMLDocument doc = (HTMLDocument)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
                // A null body after loading counts as a failed load.
                if (((DispHTMLDocument)doc).body.innerHTML == null) throw new EbookLoadException("Imposible cargar el documento html del libro.", htmlLibro);
                // The last anchor's sourceIndex marks the end of the book. A document without
                // anchors makes Last throw, and the catch turns that into a load failure.
                IHTMLElement lastElement = ((DispHTMLDocument)doc).anchors.Cast<IHTMLElement>().Last();
                this._sourceIndexFinLibro = lastElement.sourceIndex;


                // Chapter starts come from the elements named separadorCapitulos, keyed by their
                // id. Two separators with the same id make Add throw, and the load fails.
                IHTMLElementCollection coleccionCapitulos = ((DispHTMLDocument)doc).getElementsByName("separadorCapitulos");
                foreach (IHTMLElement iel in coleccionCapitulos) {
                    this._sourceIndexCapitulos.Add(iel.id, iel.sourceIndex);
                }
                // The caret is placed at the start of the text and, when the nudge is on, moved
                // right and left with short awaited pauses in between.
                TxtHtmlContenido.Focus();
                TxtHtmlContenido.SelectStart();
                if (this.usarSendKeys) {
                    await TaskEx.Run(() => Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                    SendKeys.SendWait("{RIGHT}");
                    await TaskEx.Run(() => Thread.Sleep(50));
                    SendKeys.SendWait("{LEFT}");
                }

                // Cleared once the initial caret setup is done; the saved-position jump below runs
                // with it already false.
                this._cargandoLibro = false;
                //Cargamos la posición a la que tuviera en la última vez que lo leímos, si está activada la opción.
                if (ConfigEbookReader.MantenerPosicionAlEntrar) {
                    // The stored last position is applied only when the option is on and such a
                    // bookmark exists. VeASourceIndex does nothing if the index is not found.
                    Bookmark mrk = BookmarkUtils.GetUltimaPosicion(_libro);
                    if (mrk != null) {
                        this.VeASourceIndex(mrk.SourceIndex);
                    }
                }
                // Rebuilds the bookmark menu for the new book. The book is then recorded as a
                // recent item, with "Sin título" for a missing title and null for a missing
                // author, and the recent menu is reloaded so its check mark follows.
                this.RepintaMarcadores();
                //Agregamos el fichero al inicio de la lista de recientes
                ConfigEbookReader.ItemReciente it = new ConfigEbookReader.ItemReciente();
                it.Archivo = this._rutaLibro;
                it.Titulo = this._libro.Title.Any() ? this._libro.Title[0] : "Sin título";
                it.Autor = this._libro.Creator.Any() ? this._libro.Creator[0] : null;
                ConfigEbookReader.AddItemReciente(it);
                this.CargaItemsRecientes();
            } catch (Exception ex) {
                // On any failure the partly loaded state is discarded without saving a position,
                // the index is reset, and the error is shown and reported.
                this.CierraLibro(true, false);
                MessageBox.Show("Error al cargar el libro: " + ex.Message, "¡Error!",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Funciones.RealizarEnvioException(ex, null, ConfigEbookReader.NombreCompleto, ConfigEbookReader.Email, true);
            }

        }

        private int GetTotalNavPoints(NavPoint np) {
            int cnt = 1;
            if (np.Children.Any()) {
                foreach (NavPoint idnp in np.Children) //cada capítulo
                    cnt += GetTotalNavPoints(idnp);
            }
            return cnt;
        }

        /// <summary>
        /// Flattens the TOC in pre-order, so [A[A1,A2], B] becomes [A, A1, A2, B]. The result holds
        /// the original NavPoint objects.
        /// </summary>
        private List<NavPoint> ObtenerTodosNavPoints(List<NavPoint> navPointsLibro) {
            List<NavPoint> navsSinAnidar = new List<NavPoint>();
            foreach (NavPoint np in navPointsLibro) {
                navsSinAnidar.Add(np);
                if (np.Children.Any()) navsSinAnidar.AddRange(ObtenerTodosNavPoints(np.Children));
            }
            return navsSinAnidar;
        }

        /// <summary>
        /// Reestructura los NavPoints de un libro para que todos los ContentDatas formen
        /// parte de ellos, con tal de acceder con mayor facilidad a los sourceIndex en particular, así como
        /// al contenido en general del los ContentDatas. El sourceIndex es la variable más
        /// importante ya que determina qué elemento está en la posición que el usuario hace que el cursor
        /// del editor adopte, para así determinar además el capítulo actual.
        /// </summary>
        /// 
        /// <param name="libro">Libro que contiene el TOC y el OPF (en el paquete Calderel.BookFormats)</param>
        private void ReestructuraNavPointsConContenidos(Epub libro) {
            //con el método ObtenerTodosNavPoints, obtendremos todos los NavPoints en una lista plana,
            //sin anidarse unos con otros a nivel de subcapítulo.
            List<NavPoint> npsLibro = this.ObtenerTodosNavPoints(libro.TOC);
            // Keeps the flat list of the original TOC entries on the form.
            this._todosNavPointsSinAnidar = npsLibro;



            //reordenamos los npsLibro de forma que todos ellos contengan un ContentData asociado,
            //y que los Children se queden vacíos.
            //creo además una lista con los ContentDatas del libro.
            //Además, creamos *un clon* de cada NavPoint con su nuevo orden y Children
            //(con una lista vacía).
            List<ContentData> cds = libro.Content.Cast<DictionaryEntry>().Select(idi => idi.Value as ContentData).ToList();
            List<NavPoint> npsTocLibro = new List<NavPoint>();
            // Builds one new entry per content document, in the order libro.Content enumerates
            // them. A document that a TOC entry points to (compared with ==) gets a copy of the
            // first such entry, with play order i+1 and no children. Later entries pointing to the
            // same document are dropped, and a document no entry points to gets a generated entry.
            for (int i = 0; i < cds.Count; i++) {
                NavPoint np = npsLibro.FirstOrDefault(inp => inp.ContentData == cds[i]);
                if (np != null) {
                    np = new NavPoint(np.ID, np.Title, np.Source, i + 1, np.ContentData, new List<NavPoint>());
                    npsTocLibro.Add(np);
                } else {
                    //obtenemos una cadena de caracteres que representará el Título del nuevo TOC.
                    //por ejemplo, los 50 primeros caracteres del primer renglón del ContentData (con el texto plano) correspondiente en esta iteracion.
                    //si es mayor que 50 caracteres será Título: primeros 50 caracteres + '...'
                    string[] lineas = cds[i].GetContentAsPlainText().Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // Title rule for documents with no TOC entry: the first non-blank line of the
                    // plain text, or "Sin título" when there is none.
                    string titleCompleto = lineas.FirstOrDefault(ilinea => !String.IsNullOrWhiteSpace(ilinea));
                    string linea = titleCompleto;
                    char[] caractsAIgnorar = new char[] { '.', ',', ' ', ':' };
                    if (String.IsNullOrWhiteSpace(titleCompleto)) titleCompleto = "Sin título";
                    // Lines over 50 characters are cut to 50, then shortened until they end in
                    // '.', ',', a space or ':'; those characters are trimmed and "..." is
                    // appended. If the first 50 characters end in "cuando el vi", characters are
                    // removed back to the space after "el", which is then trimmed, giving a title
                    // ending in "cuando el...".
                    if (titleCompleto.Length > 50) {
                        titleCompleto = titleCompleto.Substring(0, 50);
                        while (titleCompleto.Length > 0 && Array.IndexOf(caractsAIgnorar, titleCompleto.Substring(titleCompleto.Length - 1, 1)[0]) < 0) {
                            titleCompleto = titleCompleto.Substring(0, titleCompleto.Length - 1);
                        }
                        //en este punto, titleCompleto acaba en uno de los caracteres de caractsAIgnorar,
                        //que se recortan antes de añadir los '...' al final del título.
                        if (titleCompleto.Length > 0) {
                            titleCompleto = titleCompleto.Trim(caractsAIgnorar);
                            titleCompleto += "...";
                        }
                    }
                    //un capítulo que sólo contenga caracteres especiales como '.', ',' '-', '--' o similares, quedará con un título vacío.
                    //en tal caso, copiamos los 47 primeros caracteres de la primera línea *sin tener en cuenta caracteres
                    //especiales o no* y le añadimos 3 puntos suspensivos.
                    if (String.IsNullOrWhiteSpace(titleCompleto)) titleCompleto = linea.Substring(0, 47) + "...";
                    //creamos un nuevo navPoint.
                    NavPoint np2 = new NavPoint(Guid.NewGuid().ToString(), titleCompleto, cds[i].FileName, i + 1, cds[i], new List<NavPoint>());
                    // Generated entries get a fresh GUID as their id and the document's file name
                    // as their source. The 47-character fallback above can only be reached for
                    // lines longer than 50 characters, so its Substring stays in range.
                    npsTocLibro.Add(np2);
                }
            }
            // The book's own TOC list is replaced in place, so CargaNavPoints and any later reader
            // of libro.TOC see the flat list.
            libro.TOC.Clear(); //eliminamos el viejo toc
            libro.TOC.AddRange(npsTocLibro);
        }
        #endregion
        #region Capítulo anterior y siguiente
        /// <summary>
        /// Moves to the previous sibling of the chapter being read, or to its parent when there is
        /// no previous sibling. At the first top-level node it beeps instead.
        /// </summary>
        private void IrACapituloAnterior() {
            TreeNode nd = this._nodoLeyendo;
            TreeNode nd2 = null;
            if (TvIndice.Nodes[0].Equals(nd)) {
                SystemSounds.Beep.Play();
                return;
            }
            nd2 = nd.PrevNode;
            if (nd2 == null) nd2 = nd.Parent;
            if (nd == null) {
                SystemSounds.Beep.Play();
                return;
            }
            this.VeAPosicionNodo(nd2);
        }

        /// <summary>
        /// Moves to the first child of the chapter being read, or else to its next sibling, and
        /// beeps when neither exists. In the flat tree AbreLibro builds, this is simply the next
        /// entry.
        /// </summary>
        private void IrACapituloSiguiente() {
            TreeNode nd = this._nodoLeyendo;
            TreeNode ndSiguiente = null;
            if (nd.Nodes == null || nd.Nodes.Count == 0) ndSiguiente = nd.NextNode;
            else ndSiguiente = nd.Nodes[0];
            if (ndSiguiente == null) {
                SystemSounds.Beep.Play();
                return;
            }
            this.VeAPosicionNodo(ndSiguiente);
        }
        #endregion

        #region Reproducción de sonidos
        private enum Sonidos {
            PasarPagina
        };

        /// <summary>
        /// Plays the page-turn WAV from the Sonidos folder under the start-up path;
        /// SoundPlayer.Play plays it without blocking the caller.
        /// </summary>
        private void ReproduceSonido(Sonidos sonido) {
            SoundPlayer player = new SoundPlayer();
            switch (sonido) {
                case Sonidos.PasarPagina:
                    player.SoundLocation = Path.Combine(Application.StartupPath, "Sonidos", "PasarPagina.wav");
                    break;
                default:
                    break;
            }
            player.Play();
        }
        #endregion

        #region Ayuda del programa
        /// <summary>
        /// Builds a chapter id from a content file name by keeping the part after the last '/' and
        /// turning dots into underscores, so "Text/cap01.xhtml" becomes "cap01_xhtml". Tree node
        /// names and document element lookups both use this id.
        /// </summary>
        private string GetIdCapitulo(string fileName) {
            if (fileName.Contains("/")) fileName = fileName.Substring(fileName.LastIndexOf("/") + 1);
            return fileName.Replace(".", "_");
        }



        private void BtnPrueba_Click(object sender, EventArgs e) {
            this.VeASourceIndex(600);
        }
        #endregion
        #endregion

        #region Funciones para generar marcadores

        /// <summary>
        /// Shared by the context menu, the Bookmarks menu and Ctrl+Shift+A. A null from InputBox
        /// means the user cancelled. The bookmark stores the selected tree node's text as its
        /// chapter, the caret's sourceIndex and the book's identifier, and it is saved before its
        /// menu item is added.
        /// </summary>
        private void CtContenidoAgregarMarcador_Click(object sender, EventArgs e) {
            //si no hay libro cargado, no ejecuta nada.
            if (this._libro == null) return;
            string nombreMarcador = InputBox.Show("Agregar marcador.", "Introduce el nombre del marcador: ", FormStartPosition.CenterParent, false);
            if (nombreMarcador == null) return;
            try {
                Bookmark bm = new Bookmark();
                bm.Capitulo = TvIndice.SelectedNode.Text;
                bm.SourceIndex = GetSourceIndexActual();
                // -1 means no element was at the caret: there is no position to mark.
                if (bm.SourceIndex < 0) {
                    SystemSounds.Beep.Play();
                    return;
                }
                bm.Identificador = _libro.GetIdParaBookmark();
                bm.Name = nombreMarcador;
                BookmarkUtils.AddBookmark(bm);
                // The new item's number is the count of items already tagged with a Bookmark plus
                // one, matching the 1-based numbering RepintaMarcadores uses.
                ToolStripMenuItem menuItem = new ToolStripMenuItem((this.MnuMarcadores.DropDownItems.Cast<ToolStripMenuItem>().Count(iit => iit.Tag is Bookmark) + 1).ToString() + ". " + bm.Name);
                menuItem.Tag = bm;
                MnuMarcadores.DropDownItems.Add(menuItem);


            } catch (Exception ex) {
                MessageBox.Show("Se produjo un error al agregar el marcador: " + ex.Message + ".", "¡Error!",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Funciones.RealizarEnvioException(ex, null, ConfigEbookReader.NombreCompleto, ConfigEbookReader.Email, true);
            }

        }

        #endregion

        #region accionesMenu

        private void MnuMarcadoresAgregar_Click(object sender, EventArgs e) {
            this.CtContenidoAgregarMarcador_Click(this, e);
        }

        /// <summary>
        /// The bookmarks dialog can change the stored list, so the menu is rebuilt from storage
        /// after the dialog closes.
        /// </summary>
        private void MnuMarcadoresEditar_Click(object sender, EventArgs e) {
            if (this._libro == null) return;
            FrmMarcadores frm = new FrmMarcadores(this._libro);
            frm.ShowDialog(this);
            RepintaMarcadores();
        }

        /// <summary>
        /// Adding and editing bookmarks are available only while a book is open.
        /// </summary>
        private void MnuMarcadores_DropDownOpening(object sender, EventArgs e) {
            this.MnuMarcadoresEditar.Enabled = this.MnuMarcadoresAgregar.Enabled = !(this._libro == null);
        }

        private void MnuNavegacion_DropDownOpening(object sender, EventArgs e) {
            this.MnuNavegacionCapAnterior.Enabled = this.MnuNavegacionCapSiguiente.Enabled = !(this._libro == null);
        }

        /// <summary>
        /// Removes every item tagged with a Bookmark, which leaves the Add and Edit items, then
        /// appends the current book's stored bookmarks numbered from 1. Removal works against a
        /// copied list so the search is not disturbed by the menu changing.
        /// </summary>
        private void RepintaMarcadores() {
            //elimina los marcadores antiguos, en caso de que existan, y agrega los nuevos.
            //primero, borramos los antiguos, en caso de que hayan.
            List<ToolStripMenuItem> menuItems = this.MnuMarcadores.DropDownItems.Cast<ToolStripMenuItem>().ToList();
            List<Bookmark> marcadores = BookmarkUtils.GetBookmarks(this._libro);
            ToolStripMenuItem it = menuItems.FirstOrDefault(iit => iit.Tag is Bookmark);
            while (it != null) {
                MnuMarcadores.DropDownItems.Remove(it);
                menuItems.Remove(it);
                it = menuItems.FirstOrDefault(iit => iit.Tag is Bookmark);
            }
            if (marcadores.Any()) {
                for (int i = 0; i < marcadores.Count; i++) {
                    Bookmark bm = marcadores[i];
                    ToolStripMenuItem menuItem = new ToolStripMenuItem((i + 1).ToString() + ". " + bm.Name);
                    menuItem.Tag = bm;
                    MnuMarcadores.DropDownItems.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Only bookmark items navigate here; Add and Edit carry no Bookmark tag and use their own
        /// Click handlers.
        /// </summary>
        private void MnuMarcadores_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            if (e.ClickedItem.Tag is Bookmark) {
                Bookmark bookm = e.ClickedItem.Tag as Bookmark;
                this.VeAMarcador(bookm);
            }
        }



        private void MnuArchivoRecientes_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            ToolStripMenuItem it = e.ClickedItem as ToolStripMenuItem;
            // A checked item is the book already open (see CargaItemsRecientes), so it is not
            // opened again.
            if (it.Checked) return; //no volver a cargar un elemento marcado.

            ConfigEbookReader.ItemReciente rec = null;
            if (it == null) return;
            rec = it.Tag as ConfigEbookReader.ItemReciente;
            this.AbreLibro(rec.Archivo);
        }
        #endregion

        /// <summary>
        /// Copies the settings into the options dialog. Unless the dialog was cancelled, it copies
        /// them back and saves at once instead of waiting for the window to close.
        /// </summary>
        private void MnuHerramientasOpciones_Click(object sender, EventArgs e) {
            FrmOpciones frm = new FrmOpciones();
            frm.AbrirUltimoLibroAlEjecutar = ConfigEbookReader.AbrirUltimoLibroAlEjecutar;
            frm.MantenerPosicionAlAbrir = ConfigEbookReader.MantenerPosicionAlEntrar;
            frm.ComprobarPredeterminadoAlIniciar = ConfigEbookReader.PreguntarSiPredeterminar;
            frm.Nombre = ConfigEbookReader.NombreCompleto;
            frm.Email = ConfigEbookReader.Email;
            DialogResult res = frm.ShowDialog();
            if (res == DialogResult.Cancel) return;
            ConfigEbookReader.AbrirUltimoLibroAlEjecutar = frm.AbrirUltimoLibroAlEjecutar;
            ConfigEbookReader.MantenerPosicionAlEntrar = frm.MantenerPosicionAlAbrir;
            ConfigEbookReader.PreguntarSiPredeterminar = frm.ComprobarPredeterminadoAlIniciar;
            ConfigEbookReader.NombreCompleto = frm.Nombre;
            ConfigEbookReader.Email = frm.Email;
            ConfigEbookReader.SaveConfiguration();
        }

        private void MnuAyudaAcerca_Click(object sender, EventArgs e) {
            MessageBox.Show("Ebook Reader, versión " + Application.ProductVersion + ". Lector de libros electrónicos." +
                Environment.NewLine + "Ana Ejemplo Ruiz, soporte@lector.example", "Acerca de Ebook Reader", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens leeme.txt from the program folder with the shell's associated application, and
        /// tells the user when the file is missing.
        /// </summary>
        private void MnuAyudaLeeme_Click(object sender, EventArgs e) {
            string rutaArchivoLeeme = System.IO.Path.Combine(Application.StartupPath, "leeme.txt");
            if (!File.Exists(rutaArchivoLeeme)) {
                MessageBox.Show("No se encontró el fichero Leeme.txt en la carpeta de la aplicación.",
                    "Leeme no encontrado.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else {
                Process proc = new Process();
                ProcessStartInfo pi = new ProcessStartInfo();
                pi.FileName = rutaArchivoLeeme;
                pi.UseShellExecute = true;
                proc.StartInfo = pi;
                proc.Start();
            }
        }

        #region Funciones y métodos para la búsqueda en el documento

        private string GetSelection() {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLSelectionObject selection = doc.selection;
            IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
            return range.text;
        }
        /// <summary>
        /// Devuelve true si encuentra el texto buscado, falso si no.
        /// </summary>
        private bool FindFirst(string text, bool distinguirMayusculasDeMinusculas) {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLSelectionObject selection = doc.selection;
            selection.empty();
            IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
            if (range.findText(text, 1000000000, distinguirMayusculasDeMinusculas ? (int)_FINDOPTIONS.FINDOPTIONS_MATCHCASE : 0)) {
                range.select();
                return true;
            } else return false;
        }
        /// <summary>
        /// Continues a search after the current selection. The range is collapsed to its end and
        /// searched forward over a very large character count, matching case only when asked, and a
        /// match becomes the new selection.
        /// </summary>
        private bool FindNext(string text, bool distinguirMayusculasDeMinusculas) {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLSelectionObject selection = doc.selection;
            IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
            range.collapse(false);
            if (range.findText(text, 1000000000, distinguirMayusculasDeMinusculas ? (int)_FINDOPTIONS.FINDOPTIONS_MATCHCASE : 0)) {
                range.select();
                return true;
            } else return false;
        }
        /// <summary>
        /// Backward search: the range is collapsed to its start, and the negative count searches
        /// toward the start of the document.
        /// </summary>
        private bool FindPrevious(string text, bool distinguirMayusculasDeMinusculas) {
            IHTMLDocument2 doc = (IHTMLDocument2)TxtHtmlContenido.WebBrowserControl.Document.DomDocument;
            IHTMLSelectionObject selection = doc.selection;
            IHTMLTxtRange range = (IHTMLTxtRange)selection.createRange();
            range.collapse(true);
            if (range.findText(text, -1, distinguirMayusculasDeMinusculas ? (int)_FINDOPTIONS.FINDOPTIONS_MATCHCASE : 0)) {
                range.select();
                return true;
            } else return false;
        }
        /// <summary>
        /// Controls the Right/Left key nudge used after caret jumps; the backing field starts true.
        /// </summary>
        private bool usarSendKeys {
            get {
                return this._usarSendKeys;
            }
            set {
                this._usarSendKeys = value;
            }
        }
        private bool _usarSendKeys = true;
        /// <summary>
        /// Opens the search dialog prefilled with the last text, case option and direction. On OK
        /// it searches from the current selection in the chosen direction, beeps when nothing is
        /// found, and focuses the editor on a match. The chosen settings are kept even when nothing
        /// was found, so that Buscar siguiente reuses them.
        /// </summary>
        private async void MnuEdicionBuscar_Click(object sender, EventArgs e) {
            if (this._libro != null) {
                //mostramos un diálogo...
                FrmBuscar frm = new FrmBuscar(this._textoBusqueda, this._distinguirMayusculasDeMinusculas,
                    this._direccionHaciaAdelante);
                DialogResult res = frm.ShowDialog();
                if (res == System.Windows.Forms.DialogResult.Cancel) return;
                //buscamos...
                bool encontrado;
                if (frm.BuscarHaciaAdelante) encontrado = FindNext(frm.TextoBusqueda, frm.DistinguirMayusculasDeMinusculas);
                else encontrado = FindPrevious(frm.TextoBusqueda, frm.DistinguirMayusculasDeMinusculas);
                if (!encontrado) {
                    System.Media.SystemSounds.Exclamation.Play();
                } else {
                    TxtHtmlContenido.Focus();
                    if (this.usarSendKeys) {
                        await TaskEx.Run(() => Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                        SendKeys.SendWait("{RIGHT}");
                        SendKeys.SendWait("{LEFT}");
                    }
                }

                this._textoBusqueda = frm.TextoBusqueda;
                this._distinguirMayusculasDeMinusculas = frm.DistinguirMayusculasDeMinusculas;
                this._direccionHaciaAdelante = frm.BuscarHaciaAdelante;
            }
        }
        #endregion

        #region Funciones y métodos necesarios para implementar la interfaz WCF IFormOperacionesWcf

        /// <summary>
        /// Answer for the service interface: a record with the first creator, the first title
        /// ("Desconocido" when either is absent) and the path, or null when no book is open.
        /// </summary>
        public Calderel.Desktop.WcfLibrary.EbookReader.Libro GetWcfLibroActual() {
            if (this._libro != null) return new Calderel.Desktop.WcfLibrary.EbookReader.Libro() {
                Autor = this._libro.Creator.Any() ? this._libro.Creator[0] : "Desconocido", //Si tiene autor, devolvemos el primero; sino, "Desconocido"
                Titulo = this._libro.Title.Any() ? this._libro.Title[0] : "Desconocido", //Si tiene título, devolvemos el primero; sino, "Desconocido"
                Ruta = this._rutaLibro
            };
            else return null;
        }

        public bool HayLibroAbierto() {
            return (this._libro != null);
        }

        /// <summary>
        /// Service-side close: it runs on the UI thread, brings the window forward and makes it
        /// visible, then closes the book with the index reset and the last position saved.
        /// </summary>
        public void CierraLibro() {
            if (this.InvokeRequired) {
                this.Invoke(new Action(this.CierraLibro));
            } else {
                this.Activate();
                this.Visible = true;
                this.CierraLibro(true);
            }
        }

        #endregion

        #region Propiedades relacionadas con el WCF
        private void FrmPrincipal_Deactivate(object sender, EventArgs e) {
            _estoyActivado = false;
        }
        /// <summary>
        /// Reports whether the form is currently active; Activated sets the flag and Deactivate
        /// clears it.
        /// </summary>
        public bool EstaActivado {
            get {
                return this._estoyActivado;
            }
        }
        #endregion

        public string GetRutaLibroActual() {
            return this._rutaLibro;
        }

        private void MnuEdicion_DropDownOpening(object sender, EventArgs e) {
            this.MnuEdicionBuscar.Enabled = this.MnuEdicionBuscarSiguiente.Enabled = !(this._libro == null);
        }

        /// <summary>
        /// Repeats the last search with the stored settings, or opens the search dialog when no
        /// text has been searched yet. Only a successful find focuses the editor and nudges the
        /// caret.
        /// </summary>
        private async void MnuEdicionBuscarSiguiente_Click(object sender, EventArgs e) {
            if (this._libro != null) {
                if (string.IsNullOrWhiteSpace(_textoBusqueda)) {
                    this.MnuEdicionBuscar_Click(sender, e);
                    return;
                }
                //buscamos...
                bool encontrado;
                if (this._direccionHaciaAdelante) encontrado = FindNext(_textoBusqueda, _distinguirMayusculasDeMinusculas);
                else encontrado = FindPrevious(_textoBusqueda, _distinguirMayusculasDeMinusculas);
                if (!encontrado) {
                    System.Media.SystemSounds.Exclamation.Play();
                    return;
                }
                this.TxtHtmlContenido.Focus();
                if (this.usarSendKeys) {
                    await TaskEx.Run(() => Thread.Sleep(100)); //necesario para liberar el formulario de operaciones en caso de que haya algún open pendiente de este libro.
                    SendKeys.SendWait("{RIGHT}");
                    SendKeys.SendWait("{LEFT}");
                }

            }
        }

        /// <summary>
        /// Reads tipoAplicacion.txt and returns true for a "modo=portable" line or false for
        /// "modo=local", with the value compared without case. It returns null when the file is
        /// missing or blank, has no such line, or holds any other value, and only the first
        /// matching line counts. The prefix test trims the line, but the regular expression runs on
        /// the untrimmed line, so a leading space gives null. "modo=Local" gives false, and a
        /// trailing space after the value gives null.
        /// </summary>
        private Nullable<bool> CheckModoPortable() {
            string pathArchivoTipoApp = System.IO.Path.Combine(Application.StartupPath, "tipoAplicacion.txt");
            bool archivoExiste = File.Exists(pathArchivoTipoApp);
            if (!archivoExiste) return null;
            string contenidoArchivo = File.ReadAllText(pathArchivoTipoApp);
            if (String.IsNullOrWhiteSpace(contenidoArchivo)) return null;
            string[] lineas = contenidoArchivo.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            string lineaModo = lineas.Where(il => !il.Trim().StartsWith("#") && il.Trim().StartsWith("modo=")).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(lineaModo)) return null;
            var match = Regex.Match(lineaModo, @"^modo=(?<valor>.+)$");
            if (!match.Success) return null;
            string valorModo = match.Groups["valor"].Value;
            if (!valorModo.Equals("portable", StringComparison.InvariantCultureIgnoreCase)
                && !valorModo.Equals("local", StringComparison.InvariantCultureIgnoreCase)) return null;
            return valorModo.Equals("portable", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Rewrites the file from scratch: explanatory lines that CheckModoPortable ignores, then a
        /// final "modo=portable" or "modo=local" line.
        /// </summary>
        private void SetModoPortable(bool val) {
            string rutaArchivoTipoApp = Path.Combine(Application.StartupPath, "tipoAplicacion.txt");
            if (File.Exists(rutaArchivoTipoApp)) File.Delete(rutaArchivoTipoApp);
            File.AppendAllText(rutaArchivoTipoApp,
                "Este fichero determina si la aplicación se ejecutará en modo portable o local." + Environment.NewLine +
                "Si EbookReader se ejecuta en modo portable, la base de datos de configuración, marcas y archivos recientes " +
                "se almacenará en el mismo directorio del programa (deberás tener permisos de escritura en dicho directorio)."
                + Environment.NewLine +
                "Si la aplicación se ejecuta en modo local, la base de datos de configuración se situará en el directorio " +
                "local de tu perfil de usuario de Windows. Esto significa que si te llevas la carpeta del programa a otro ordenador, o inicias sesión " +
                "con otro usuario, no tendrás acceso a la configuración ni a las marcas."
                + Environment.NewLine +
                "Por favor, mantén la última línea de este archivo con los valores permitidos: portable / local. Si cambias el valor por uno no válido, " +
                "la aplicación volverá a preguntarte en qué modo quieres ejecutarla." + Environment.NewLine +
                "modo=" + (val ? "portable" : "local"));
        }
    }
}
