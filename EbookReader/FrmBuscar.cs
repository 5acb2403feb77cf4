/*
 * Modal search-options dialog. The caller passes in the text, case option and direction, shows the
 * dialog, and on DialogResult.OK reads the same three properties back. Buscar closes with OK and
 * Cerrar with Cancel.
 */
using EbookReader.Clases;
using System;
using System.Windows.Forms;
namespace EbookReader {
	public partial class FrmBuscar : Form {
        public string TextoBusqueda
        {
            get { return TxtTexto.Text; }
            set { TxtTexto.Text = value; }
        }
        public bool DistinguirMayusculasDeMinusculas {
            get { return ChkSensibleAMayusculas.Checked; }
            set { ChkSensibleAMayusculas.Checked = value; }
        }
        public bool BuscarHaciaAdelante
        {
            get { return RdHaciaAdelante.Checked; }
            // Setting false checks the backward radio, so one direction stays selected.
            set { RdHaciaAdelante.Checked = value; if (!value) RdHaciaAtras.Checked = true; }
        }
        public FrmBuscar(string textoBusqueda, bool distinguirMayusculasDeMinusculas, bool buscarHaciaAdelante) {
            InitializeComponent();
			TextoBusqueda = textoBusqueda;
			DistinguirMayusculasDeMinusculas = distinguirMayusculasDeMinusculas;
			BuscarHaciaAdelante = buscarHaciaAdelante;
		}

		
		private void BtnBuscar_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void BtnCerrar_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void FrmBuscar_Load(object sender, EventArgs e) {
			// Preselects existing text so that typing replaces it.
			if(!string.IsNullOrWhiteSpace(TextoBusqueda))
				TxtTexto.SelectAll();
		}
	}
}
