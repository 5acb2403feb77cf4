namespace EbookReader {
	partial class FrmBuscar {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.LblBuscar = new System.Windows.Forms.Label();
			this.TxtTexto = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.RdHaciaAtras = new System.Windows.Forms.RadioButton();
			this.RdHaciaAdelante = new System.Windows.Forms.RadioButton();
			this.ChkSensibleAMayusculas = new System.Windows.Forms.CheckBox();
			this.BtnBuscar = new System.Windows.Forms.Button();
			this.BtnCerrar = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// LblBuscar
			// 
			this.LblBuscar.AutoSize = true;
			this.LblBuscar.Location = new System.Drawing.Point(15, 15);
			this.LblBuscar.Name = "LblBuscar";
			this.LblBuscar.Size = new System.Drawing.Size(81, 13);
			this.LblBuscar.TabIndex = 0;
			this.LblBuscar.Text = "&Texto a buscar:";
			// 
			// TxtTexto
			// 
			this.TxtTexto.AccessibleName = "Texto a buscar:";
			this.TxtTexto.Location = new System.Drawing.Point(111, 15);
			this.TxtTexto.Name = "TxtTexto";
			this.TxtTexto.Size = new System.Drawing.Size(103, 20);
			this.TxtTexto.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.Controls.Add(this.RdHaciaAtras);
			this.groupBox1.Controls.Add(this.RdHaciaAdelante);
			this.groupBox1.Location = new System.Drawing.Point(229, 15);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(201, 100);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Dirección:";
			// 
			// RdHaciaAtras
			// 
			this.RdHaciaAtras.AccessibleName = "Hacia atrás";
			this.RdHaciaAtras.AutoSize = true;
			this.RdHaciaAtras.Location = new System.Drawing.Point(15, 32);
			this.RdHaciaAtras.Name = "RdHaciaAtras";
			this.RdHaciaAtras.Size = new System.Drawing.Size(79, 17);
			this.RdHaciaAtras.TabIndex = 1;
			this.RdHaciaAtras.TabStop = true;
			this.RdHaciaAtras.Text = "Hacia a&trás";
			this.RdHaciaAtras.UseVisualStyleBackColor = true;
			// 
			// RdHaciaAdelante
			// 
			this.RdHaciaAdelante.AccessibleName = "Hacia adelante";
			this.RdHaciaAdelante.AutoSize = true;
			this.RdHaciaAdelante.Location = new System.Drawing.Point(15, 15);
			this.RdHaciaAdelante.Name = "RdHaciaAdelante";
			this.RdHaciaAdelante.Size = new System.Drawing.Size(97, 17);
			this.RdHaciaAdelante.TabIndex = 0;
			this.RdHaciaAdelante.TabStop = true;
			this.RdHaciaAdelante.Text = "Hacia &adelante";
			this.RdHaciaAdelante.UseVisualStyleBackColor = true;
			// 
			// ChkSensibleAMayusculas
			// 
			this.ChkSensibleAMayusculas.AccessibleName = "Distinguir mayúsculas de minúsculas";
			this.ChkSensibleAMayusculas.AutoSize = true;
			this.ChkSensibleAMayusculas.Location = new System.Drawing.Point(15, 43);
			this.ChkSensibleAMayusculas.Name = "ChkSensibleAMayusculas";
			this.ChkSensibleAMayusculas.Size = new System.Drawing.Size(197, 17);
			this.ChkSensibleAMayusculas.TabIndex = 3;
			this.ChkSensibleAMayusculas.Text = "&Distinguir mayúsculas de minúsculas";
			this.ChkSensibleAMayusculas.UseVisualStyleBackColor = true;
			// 
			// BtnBuscar
			// 
			this.BtnBuscar.AccessibleName = "Buscar";
			this.BtnBuscar.AutoSize = true;
			this.BtnBuscar.Location = new System.Drawing.Point(15, 75);
			this.BtnBuscar.Name = "BtnBuscar";
			this.BtnBuscar.Size = new System.Drawing.Size(77, 23);
			this.BtnBuscar.TabIndex = 4;
			this.BtnBuscar.Text = "&Buscar";
			this.BtnBuscar.UseVisualStyleBackColor = true;
			this.BtnBuscar.Click += new System.EventHandler(this.BtnBuscar_Click);
			// 
			// BtnCerrar
			// 
			this.BtnCerrar.AccessibleName = "Cerrar";
			this.BtnCerrar.AutoSize = true;
			this.BtnCerrar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCerrar.Location = new System.Drawing.Point(107, 75);
			this.BtnCerrar.Name = "BtnCerrar";
			this.BtnCerrar.Size = new System.Drawing.Size(75, 23);
			this.BtnCerrar.TabIndex = 5;
			this.BtnCerrar.Text = "&Cerrar";
			this.BtnCerrar.UseVisualStyleBackColor = true;
			this.BtnCerrar.Click += new System.EventHandler(this.BtnCerrar_Click);
			// 
			// FrmBuscar
			// 
			this.AcceptButton = this.BtnBuscar;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.BtnCerrar;
			this.ClientSize = new System.Drawing.Size(492, 273);
			this.ControlBox = false;
			this.Controls.Add(this.BtnCerrar);
			this.Controls.Add(this.BtnBuscar);
			this.Controls.Add(this.ChkSensibleAMayusculas);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.TxtTexto);
			this.Controls.Add(this.LblBuscar);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmBuscar";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Buscar";
			this.Load += new System.EventHandler(this.FrmBuscar_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label LblBuscar;
		private System.Windows.Forms.TextBox TxtTexto;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton RdHaciaAtras;
		private System.Windows.Forms.RadioButton RdHaciaAdelante;
		private System.Windows.Forms.CheckBox ChkSensibleAMayusculas;
		private System.Windows.Forms.Button BtnBuscar;
		private System.Windows.Forms.Button BtnCerrar;
	}
}
