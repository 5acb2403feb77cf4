namespace EbookReader {
	partial class FrmPreguntaPredeterminar {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.LblPregunta = new System.Windows.Forms.Label();
			this.ChkNoPreguntarMas = new System.Windows.Forms.CheckBox();
			this.BtnSi = new System.Windows.Forms.Button();
			this.BtnNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// LblPregunta
			// 
			this.LblPregunta.Location = new System.Drawing.Point(15, 15);
			this.LblPregunta.Name = "LblPregunta";
			this.LblPregunta.Size = new System.Drawing.Size(360, 45);
			this.LblPregunta.TabIndex = 0;
			// 
			// ChkNoPreguntarMas
			// 
			this.ChkNoPreguntarMas.AccessibleName = "No volver a preguntar";
			this.ChkNoPreguntarMas.AutoSize = true;
			this.ChkNoPreguntarMas.Location = new System.Drawing.Point(15, 65);
			this.ChkNoPreguntarMas.Name = "ChkNoPreguntarMas";
			this.ChkNoPreguntarMas.Size = new System.Drawing.Size(131, 17);
			this.ChkNoPreguntarMas.TabIndex = 1;
			this.ChkNoPreguntarMas.Text = "No &volver a preguntar";
			this.ChkNoPreguntarMas.UseVisualStyleBackColor = true;
			// 
			// BtnSi
			// 
			this.BtnSi.AccessibleName = "Sí";
			this.BtnSi.AutoSize = true;
			this.BtnSi.Location = new System.Drawing.Point(15, 95);
			this.BtnSi.Name = "BtnSi";
			this.BtnSi.Size = new System.Drawing.Size(75, 23);
			this.BtnSi.TabIndex = 2;
			this.BtnSi.Text = "&Sí";
			this.BtnSi.UseVisualStyleBackColor = true;
			this.BtnSi.Click += new System.EventHandler(this.BtnSi_Click);
			// 
			// BtnNo
			// 
			this.BtnNo.AccessibleName = "No";
			this.BtnNo.AutoSize = true;
			this.BtnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnNo.Location = new System.Drawing.Point(105, 95);
			this.BtnNo.Name = "BtnNo";
			this.BtnNo.Size = new System.Drawing.Size(75, 23);
			this.BtnNo.TabIndex = 3;
			this.BtnNo.Text = "&No";
			this.BtnNo.UseVisualStyleBackColor = true;
			this.BtnNo.Click += new System.EventHandler(this.BtnNo_Click);
			// 
			// FrmPreguntaPredeterminar
			// 
			this.AcceptButton = this.BtnSi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BtnNo;
			this.ClientSize = new System.Drawing.Size(390, 130);
			this.Controls.Add(this.BtnNo);
			this.Controls.Add(this.BtnSi);
			this.Controls.Add(this.ChkNoPreguntarMas);
			this.Controls.Add(this.LblPregunta);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmPreguntaPredeterminar";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Pregunta";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label LblPregunta;
		private System.Windows.Forms.CheckBox ChkNoPreguntarMas;
		private System.Windows.Forms.Button BtnSi;
		private System.Windows.Forms.Button BtnNo;
	}
}
