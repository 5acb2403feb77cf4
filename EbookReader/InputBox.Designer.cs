namespace EbookReader {
	partial class InputBox {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.LblPregunta = new System.Windows.Forms.Label();
			this.TxtTexto = new System.Windows.Forms.TextBox();
			this.BtnAceptar = new System.Windows.Forms.Button();
			this.BtnCancelar = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// LblPregunta
			// 
			this.LblPregunta.AutoSize = true;
			this.LblPregunta.Location = new System.Drawing.Point(15, 15);
			this.LblPregunta.Name = "LblPregunta";
			this.LblPregunta.Size = new System.Drawing.Size(0, 13);
			this.LblPregunta.TabIndex = 0;
			// 
			// TxtTexto
			// 
			this.TxtTexto.Location = new System.Drawing.Point(15, 35);
			this.TxtTexto.Name = "TxtTexto";
			this.TxtTexto.Size = new System.Drawing.Size(300, 20);
			this.TxtTexto.TabIndex = 1;
			// 
			// BtnAceptar
			// 
			this.BtnAceptar.AccessibleName = "Aceptar";
			this.BtnAceptar.AutoSize = true;
			this.BtnAceptar.Location = new System.Drawing.Point(15, 65);
			this.BtnAceptar.Name = "BtnAceptar";
			this.BtnAceptar.Size = new System.Drawing.Size(75, 23);
			this.BtnAceptar.TabIndex = 2;
			this.BtnAceptar.Text = "&Aceptar";
			this.BtnAceptar.UseVisualStyleBackColor = true;
			this.BtnAceptar.Click += new System.EventHandler(this.BtnAceptar_Click);
			// 
			// BtnCancelar
			// 
			this.BtnCancelar.AccessibleName = "Cancelar";
			this.BtnCancelar.AutoSize = true;
			this.BtnCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancelar.Location = new System.Drawing.Point(105, 65);
			this.BtnCancelar.Name = "BtnCancelar";
			this.BtnCancelar.Size = new System.Drawing.Size(75, 23);
			this.BtnCancelar.TabIndex = 3;
			this.BtnCancelar.Text = "&Cancelar";
			this.BtnCancelar.UseVisualStyleBackColor = true;
			this.BtnCancelar.Click += new System.EventHandler(this.BtnCancelar_Click);
			// 
			// InputBox
			// 
			this.AcceptButton = this.BtnAceptar;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BtnCancelar;
			this.ClientSize = new System.Drawing.Size(330, 100);
			this.Controls.Add(this.BtnCancelar);
			this.Controls.Add(this.BtnAceptar);
			this.Controls.Add(this.TxtTexto);
			this.Controls.Add(this.LblPregunta);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBox";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label LblPregunta;
		private System.Windows.Forms.TextBox TxtTexto;
		private System.Windows.Forms.Button BtnAceptar;
		private System.Windows.Forms.Button BtnCancelar;
	}
}
