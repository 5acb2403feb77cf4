/*
 * Options dialog whose properties read and write its check boxes and text boxes directly, so a
 * caller fills them before ShowDialog and reads them back once the result is OK. Aceptar closes
 * with OK, and Cancelar closes with Cancel.
 */
using System;
using System.Windows.Forms;
namespace EbookReader {
	public partial class FrmOpciones : Form {
		public bool AbrirUltimoLibroAlEjecutar {
			get { return ChkAbrirUltimoLibro.Checked; }
			set { ChkAbrirUltimoLibro.Checked = value; }
		}
		public bool MantenerPosicionAlAbrir {
			get { return ChkMantenerPosicion.Checked; }
			set { ChkMantenerPosicion.Checked = value; }
		}
		public bool ComprobarPredeterminadoAlIniciar {
			get { return ChkComprobarPredeterminado.Checked; }
			set { ChkComprobarPredeterminado.Checked = value; }
		}
		public string Nombre {
			get { return TxtNombre.Text; }
			set { TxtNombre.Text = value; }
		}
		public string Email {
			get { return TxtEmail.Text; }
			set { TxtEmail.Text = value; }
		}
		public FrmOpciones() {
			InitializeComponent();
		}

		private void BtnAceptar_Click(object sender, EventArgs e) {
			// OK tells the caller to store the option properties.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Cancelar is also the form's CancelButton with DialogResult Cancel, so Escape ends the
		/// dialog with the same result.
		/// </summary>
		private void BtnCancelar_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
