using System;
using System.Windows.Forms;
namespace EbookReader {
	/// <summary>
	/// Pregunta de sí o no: OK es sí y Cancel es no. NoPreguntarMas vale con cualquiera de las dos respuestas.
	/// </summary>
	public partial class FrmPreguntaPredeterminar : Form {
		public string TextoPregunta {
			get { return LblPregunta.Text; }
			set { LblPregunta.Text = value; }
		}
		public bool NoPreguntarMas {
			get { return ChkNoPreguntarMas.Checked; }
			set { ChkNoPreguntarMas.Checked = value; }
		}
		public FrmPreguntaPredeterminar() {
			InitializeComponent();
		}

		private void BtnSi_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void BtnNo_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
