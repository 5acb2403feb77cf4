using System;
using System.Windows.Forms;
namespace EbookReader {
	public partial class InputBox : Form {
		public InputBox() {
			InitializeComponent();
		}

		/// <summary>
		/// Pide un texto al usuario. Devuelve el texto escrito, o null si cancela.
		/// </summary>
		/// <param name="ocultarTexto">true para mostrar el texto escrito como contraseña.</param>
		public static string Show(string titulo, string pregunta, FormStartPosition posicion, bool ocultarTexto) {
			using (InputBox frm = new InputBox()) {
				frm.Text = titulo;
				frm.LblPregunta.Text = pregunta;
				frm.TxtTexto.AccessibleName = pregunta;
				frm.TxtTexto.UseSystemPasswordChar = ocultarTexto;
				frm.StartPosition = posicion;
				if (frm.ShowDialog() != DialogResult.OK) return null;
				return frm.TxtTexto.Text;
			}
		}

		private void BtnAceptar_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void BtnCancelar_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
