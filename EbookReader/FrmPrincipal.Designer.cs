using System.Collections.Generic;
using System.Windows.Forms;
using Calderel.BookFormats.Epub;
using Calderel.Desktop.WcfLibrary.EbookReader;

namespace EbookReader {
    partial class FrmPrincipal {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            TvIndice = new System.Windows.Forms.TreeView();
            MnuPrincipal = new System.Windows.Forms.MenuStrip();
            MnuArchivo = new System.Windows.Forms.ToolStripMenuItem();
            MnuArchivoAbrir = new System.Windows.Forms.ToolStripMenuItem();
            MnuArchivoRecientes = new System.Windows.Forms.ToolStripMenuItem();
            MnuArchivoSalir = new System.Windows.Forms.ToolStripMenuItem();
            MnuEdicion = new System.Windows.Forms.ToolStripMenuItem();
            MnuEdicionBuscar = new System.Windows.Forms.ToolStripMenuItem();
            MnuEdicionBuscarSiguiente = new System.Windows.Forms.ToolStripMenuItem();
            MnuHerramientas = new System.Windows.Forms.ToolStripMenuItem();
            MnuHerramientasOpciones = new System.Windows.Forms.ToolStripMenuItem();
            MnuMarcadores = new System.Windows.Forms.ToolStripMenuItem();
            MnuMarcadoresAgregar = new System.Windows.Forms.ToolStripMenuItem();
            MnuMarcadoresEditar = new System.Windows.Forms.ToolStripMenuItem();
            MnuNavegacion = new System.Windows.Forms.ToolStripMenuItem();
            MnuNavegacionCapAnterior = new System.Windows.Forms.ToolStripMenuItem();
            MnuNavegacionCapSiguiente = new System.Windows.Forms.ToolStripMenuItem();
            MnuAyuda = new System.Windows.Forms.ToolStripMenuItem();
            MnuAyudaLeeme = new System.Windows.Forms.ToolStripMenuItem();
            MnuAyudaAcerca = new System.Windows.Forms.ToolStripMenuItem();
            CtContenido = new System.Windows.Forms.ContextMenuStrip(components);
            CtContenidoAgregarMarcador = new System.Windows.Forms.ToolStripMenuItem();
            TxtHtmlContenido = new EbookEditor();
            MnuPrincipal.SuspendLayout();
            CtContenido.SuspendLayout();
            SuspendLayout();
            // 
            // TvIndice
            // 
            TvIndice.AccessibleDescription = "Índice";
            TvIndice.AccessibleName = "Índice";
            TvIndice.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            TvIndice.Location = new System.Drawing.Point(15, 40);
            TvIndice.Name = "TvIndice";
            TvIndice.Size = new System.Drawing.Size(121, 400);
            TvIndice.TabIndex = 0;
            TvIndice.NodeMouseClick += TvIndice_NodeMouseClick;
            TvIndice.KeyDown += TvIndice_KeyDown;
            TvIndice.KeyPress += TvIndice_KeyPress;
            // 
            // MnuPrincipal
            // 
            MnuPrincipal.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            MnuPrincipal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuArchivo, MnuEdicion, MnuHerramientas, MnuMarcadores, MnuNavegacion, MnuAyuda });
            MnuPrincipal.Location = new System.Drawing.Point(0, 0);
            MnuPrincipal.Name = "MnuPrincipal";
            MnuPrincipal.Size = new System.Drawing.Size(784, 24);
            MnuPrincipal.TabIndex = 6;
            MnuPrincipal.Text = "menuStrip1";
            // 
            // MnuArchivo
            // 
            MnuArchivo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuArchivoAbrir, MnuArchivoRecientes, MnuArchivoSalir });
            MnuArchivo.Name = "MnuArchivo";
            MnuArchivo.Size = new System.Drawing.Size(55, 20);
            MnuArchivo.Text = "&Archivo";
            // 
            // MnuArchivoAbrir
            // 
            MnuArchivoAbrir.Name = "MnuArchivoAbrir";
            MnuArchivoAbrir.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
            MnuArchivoAbrir.Size = new System.Drawing.Size(149, 22);
            MnuArchivoAbrir.Text = "&Abrir...";
            MnuArchivoAbrir.Click += MnuArchivoAbrir_Click;
            // 
            // MnuArchivoRecientes
            // 
            MnuArchivoRecientes.AccessibleDescription = "Libros recientes";
            MnuArchivoRecientes.AccessibleName = "Libros recientes";
            MnuArchivoRecientes.Name = "MnuArchivoRecientes";
            MnuArchivoRecientes.Size = new System.Drawing.Size(149, 22);
            MnuArchivoRecientes.Text = "Libros &recientes";
            MnuArchivoRecientes.DropDownItemClicked += MnuArchivoRecientes_DropDownItemClicked;
            // 
            // MnuArchivoSalir
            // 
            MnuArchivoSalir.Name = "MnuArchivoSalir";
            MnuArchivoSalir.Size = new System.Drawing.Size(149, 22);
            MnuArchivoSalir.Text = "&Salir";
            MnuArchivoSalir.Click += MnuArchivoSalir_Click;
            // 
            // MnuEdicion
            // 
            MnuEdicion.AccessibleName = "Edición";
            MnuEdicion.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuEdicionBuscar, MnuEdicionBuscarSiguiente });
            MnuEdicion.Name = "MnuEdicion";
            MnuEdicion.Size = new System.Drawing.Size(52, 20);
            MnuEdicion.Text = "&Edición";
            MnuEdicion.DropDownOpening += MnuEdicion_DropDownOpening;
            // 
            // MnuEdicionBuscar
            // 
            MnuEdicionBuscar.AccessibleName = "Buscar...";
            MnuEdicionBuscar.Name = "MnuEdicionBuscar";
            MnuEdicionBuscar.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B;
            MnuEdicionBuscar.Size = new System.Drawing.Size(171, 22);
            MnuEdicionBuscar.Text = "&Buscar...";
            MnuEdicionBuscar.Click += MnuEdicionBuscar_Click;
            // 
            // MnuEdicionBuscarSiguiente
            // 
            MnuEdicionBuscarSiguiente.AccessibleName = "Buscar siguiente";
            MnuEdicionBuscarSiguiente.Name = "MnuEdicionBuscarSiguiente";
            MnuEdicionBuscarSiguiente.ShortcutKeys = System.Windows.Forms.Keys.F3;
            MnuEdicionBuscarSiguiente.Size = new System.Drawing.Size(171, 22);
            MnuEdicionBuscarSiguiente.Text = "Buscar &siguiente";
            MnuEdicionBuscarSiguiente.Click += MnuEdicionBuscarSiguiente_Click;
            // 
            // MnuHerramientas
            // 
            MnuHerramientas.AccessibleName = "Herramientas";
            MnuHerramientas.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuHerramientasOpciones });
            MnuHerramientas.Name = "MnuHerramientas";
            MnuHerramientas.Size = new System.Drawing.Size(83, 20);
            MnuHerramientas.Text = "&Herramientas";
            // 
            // MnuHerramientasOpciones
            // 
            MnuHerramientasOpciones.AccessibleName = "Opciones";
            MnuHerramientasOpciones.Name = "MnuHerramientasOpciones";
            MnuHerramientasOpciones.Size = new System.Drawing.Size(130, 22);
            MnuHerramientasOpciones.Text = "&Opciones...";
            MnuHerramientasOpciones.Click += MnuHerramientasOpciones_Click;
            // 
            // MnuMarcadores
            // 
            MnuMarcadores.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuMarcadoresAgregar, MnuMarcadoresEditar });
            MnuMarcadores.Name = "MnuMarcadores";
            MnuMarcadores.Size = new System.Drawing.Size(75, 20);
            MnuMarcadores.Text = "&Marcadores";
            MnuMarcadores.DropDownOpening += MnuMarcadores_DropDownOpening;
            MnuMarcadores.DropDownItemClicked += MnuMarcadores_DropDownItemClicked;
            // 
            // MnuMarcadoresAgregar
            // 
            MnuMarcadoresAgregar.AccessibleDescription = "Agregar marcador...";
            MnuMarcadoresAgregar.AccessibleName = "Agregar marcador...";
            MnuMarcadoresAgregar.Name = "MnuMarcadoresAgregar";
            MnuMarcadoresAgregar.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.A;
            MnuMarcadoresAgregar.Size = new System.Drawing.Size(242, 22);
            MnuMarcadoresAgregar.Text = "&Agregar marcador...";
            MnuMarcadoresAgregar.Click += MnuMarcadoresAgregar_Click;
            // 
            // MnuMarcadoresEditar
            // 
            MnuMarcadoresEditar.AccessibleDescription = "Editar marcadores...";
            MnuMarcadoresEditar.AccessibleName = "Editar marcadores...";
            MnuMarcadoresEditar.Name = "MnuMarcadoresEditar";
            MnuMarcadoresEditar.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M;
            MnuMarcadoresEditar.Size = new System.Drawing.Size(242, 22);
            MnuMarcadoresEditar.Text = "&Editar marcadores...";
            MnuMarcadoresEditar.Click += MnuMarcadoresEditar_Click;
            // 
            // MnuNavegacion
            // 
            MnuNavegacion.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuNavegacionCapAnterior, MnuNavegacionCapSiguiente });
            MnuNavegacion.Name = "MnuNavegacion";
            MnuNavegacion.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.N;
            MnuNavegacion.Size = new System.Drawing.Size(75, 20);
            MnuNavegacion.Text = "&Navegación";
            MnuNavegacion.DropDownOpening += MnuNavegacion_DropDownOpening;
            // 
            // MnuNavegacionCapAnterior
            // 
            MnuNavegacionCapAnterior.Name = "MnuNavegacionCapAnterior";
            MnuNavegacionCapAnterior.Size = new System.Drawing.Size(159, 22);
            MnuNavegacionCapAnterior.Text = "Capítulo &anterior";
            MnuNavegacionCapAnterior.Click += MnuNavegacionCapAnterior_Click;
            // 
            // MnuNavegacionCapSiguiente
            // 
            MnuNavegacionCapSiguiente.Name = "MnuNavegacionCapSiguiente";
            MnuNavegacionCapSiguiente.Size = new System.Drawing.Size(159, 22);
            MnuNavegacionCapSiguiente.Text = "Capítulo &siguiente";
            MnuNavegacionCapSiguiente.Click += MnuNavegacionCapSiguiente_Click;
            // 
            // MnuAyuda
            // 
            MnuAyuda.AccessibleName = "Ayuda";
            MnuAyuda.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { MnuAyudaLeeme, MnuAyudaAcerca });
            MnuAyuda.Name = "MnuAyuda";
            MnuAyuda.Size = new System.Drawing.Size(50, 20);
            MnuAyuda.Text = "Ay&uda";
            // 
            // MnuAyudaLeeme
            // 
            MnuAyudaLeeme.AccessibleName = "Ayuda rápida...";
            MnuAyudaLeeme.Name = "MnuAyudaLeeme";
            MnuAyudaLeeme.Size = new System.Drawing.Size(150, 22);
            MnuAyudaLeeme.Text = "&Ayuda rápida...";
            MnuAyudaLeeme.Click += MnuAyudaLeeme_Click;
            // 
            // MnuAyudaAcerca
            // 
            MnuAyudaAcerca.AccessibleName = "Acerca de...";
            MnuAyudaAcerca.Name = "MnuAyudaAcerca";
            MnuAyudaAcerca.Size = new System.Drawing.Size(150, 22);
            MnuAyudaAcerca.Text = "A&cerca de...";
            MnuAyudaAcerca.Click += MnuAyudaAcerca_Click;
            // 
            // CtContenido
            // 
            CtContenido.AccessibleDescription = "Menú del libro";
            CtContenido.AccessibleName = "Menú del libro";
            CtContenido.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { CtContenidoAgregarMarcador });
            CtContenido.Name = "CtContenido";
            CtContenido.Size = new System.Drawing.Size(214, 26);
            CtContenido.Text = "Menú";
            // 
            // CtContenidoAgregarMarcador
            // 
            CtContenidoAgregarMarcador.AccessibleDescription = "AGregar marcador...";
            CtContenidoAgregarMarcador.AccessibleName = "AGregar marcador...";
            CtContenidoAgregarMarcador.Name = "CtContenidoAgregarMarcador";
            CtContenidoAgregarMarcador.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.A;
            CtContenidoAgregarMarcador.Size = new System.Drawing.Size(213, 22);
            CtContenidoAgregarMarcador.Text = "&Agregar marcador...";
            CtContenidoAgregarMarcador.Click += CtContenidoAgregarMarcador_Click;
            // 
            // TxtHtmlContenido
            // 
            TxtHtmlContenido.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            TxtHtmlContenido.AutoSize = true;
            TxtHtmlContenido.ContextMenuStrip = CtContenido;
            TxtHtmlContenido.Location = new System.Drawing.Point(150, 40);
            TxtHtmlContenido.Name = "TxtHtmlContenido";
            TxtHtmlContenido.Size = new System.Drawing.Size(700, 500);
            TxtHtmlContenido.TabIndex = 1;
            TxtHtmlContenido.F6Pressed += VuelveAIndiceDesdeEditor;
            TxtHtmlContenido.TabPressed += VuelveAIndiceDesdeEditor;
            TxtHtmlContenido.KeyPressedInBrowser += TxtHtmlContenido_KeyPressedInBrowser;
            TxtHtmlContenido.TextSelectionChanged += TxtHtmlContenido_TextSelectionChanged;
            TxtHtmlContenido.EditorLoaded += TxtHtmlContenido_EditorLoaded;
            // 
            // FrmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            ClientSize = new System.Drawing.Size(784, 562);
            Controls.Add(TxtHtmlContenido);
            Controls.Add(TvIndice);
            Controls.Add(MnuPrincipal);
            KeyPreview = true;
            MainMenuStrip = MnuPrincipal;
            Name = "FrmPrincipal";
            Text = "Ebook Reader";
            Activated += FrmPrincipal_Activated;
            Deactivate += FrmPrincipal_Deactivate;
            Load += FrmPrincipal_Load;
            Shown += FrmPrincipal_Shown;
            MnuPrincipal.ResumeLayout(false);
            MnuPrincipal.PerformLayout();
            CtContenido.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }


        bool IFormOperacionesWcf.Focus() => this.Focus();

        bool IFormOperacionesWcf.Visible {
            get => this.Visible;
            set => this.Visible = value;
        }
        #endregion

        private System.Windows.Forms.TreeView TvIndice;
        private System.Windows.Forms.MenuStrip MnuPrincipal;
        private System.Windows.Forms.ToolStripMenuItem MnuArchivo;
        private System.Windows.Forms.ToolStripMenuItem MnuArchivoAbrir;
        private System.Windows.Forms.ToolStripMenuItem MnuArchivoSalir;
        private System.Windows.Forms.ToolStripMenuItem MnuNavegacion;
        private System.Windows.Forms.ToolStripMenuItem MnuNavegacionCapAnterior;
        private System.Windows.Forms.ToolStripMenuItem MnuNavegacionCapSiguiente;
        private EbookEditor TxtHtmlContenido;
        private System.Windows.Forms.ContextMenuStrip CtContenido;
        private System.Windows.Forms.ToolStripMenuItem CtContenidoAgregarMarcador;
        private System.Windows.Forms.ToolStripMenuItem MnuMarcadores;
        private System.Windows.Forms.ToolStripMenuItem MnuMarcadoresAgregar;
        private System.Windows.Forms.ToolStripMenuItem MnuMarcadoresEditar;
        private System.Windows.Forms.ToolStripMenuItem MnuArchivoRecientes;
        private System.Windows.Forms.ToolStripMenuItem MnuHerramientas;
        private System.Windows.Forms.ToolStripMenuItem MnuHerramientasOpciones;
        private System.Windows.Forms.ToolStripMenuItem MnuAyuda;
        private System.Windows.Forms.ToolStripMenuItem MnuAyudaLeeme;
        private System.Windows.Forms.ToolStripMenuItem MnuAyudaAcerca;
        private System.Windows.Forms.ToolStripMenuItem MnuEdicion;
        private System.Windows.Forms.ToolStripMenuItem MnuEdicionBuscar;
        private System.Windows.Forms.ToolStripMenuItem MnuEdicionBuscarSiguiente;
        #region Miscelánea de variables
        private string _idCapituloSeleccionado;

        private Calderel.BookFormats.Epub.Epub _libro = null;
        private string _rutaLibro = null;
        private bool _cargandoLibro = false;
        private string _rutaLibroArg = null;
        private TreeNode _nodoLeyendo = null;
        private int _sourceIndexCapituloSeleccionado = -1; //sourceIndex del comienzo del capítulo seleccionado
        private int _sourceIndexSiguienteCapitulo = -1; //sourceIndex del comienzo del siguiente capítulo (al actual).
        private int _sourceIndexFinLibro = -1; //sourceIndex del último elemento del rchivo del libro (sirve para comprobar si ahemos llegado al final de un libro + capítulo actual al mostrarle estos al usuario).
        private Dictionary<string, int> _sourceIndexCapitulos = new Dictionary<string, int>();
        private List<NavPoint> _todosNavPointsSinAnidar = new List<NavPoint>();
        private string _textoBusqueda;
        private bool _distinguirMayusculasDeMinusculas;
        private bool _estoyActivado = false;
        private bool _direccionHaciaAdelante = true;
        #endregion
    }
}
