namespace EbookReader {
	partial class FrmOpciones {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.ChkAbrirUltimoLibro = new System.Windows.Forms.CheckBox();
			this.ChkMantenerPosicion = new System.Windows.Forms.CheckBox();
			this.ChkComprobarPredeterminado = new System.Windows.Forms.CheckBox();
			this.LblNombre = new System.Windows.Forms.Label();
			this.TxtNombre = new System.Windows.Forms.TextBox();
			this.LblEmail = new System.Windows.Forms.Label();
			this.TxtEmail = new System.Windows.Forms.TextBox();
			this.BtnAceptar = new System.Windows.Forms.Button();
			this.BtnCancelar = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ChkAbrirUltimoLibro
			// 
			this.ChkAbrirUltimoLibro.AutoSize = true;
			this.ChkAbrirUltimoLibro.Location = new System.Drawing.Point(15, 15);
			this.ChkAbrirUltimoLibro.Name = "ChkAbrirUltimoLibro";
			this.ChkAbrirUltimoLibro.Size = new System.Drawing.Size(230, 17);
			this.ChkAbrirUltimoLibro.TabIndex = 0;
			this.ChkAbrirUltimoLibro.Text = "&Abrir el último libro al iniciar el programa";
			this.ChkAbrirUltimoLibro.UseVisualStyleBackColor = true;
			// 
			// ChkMantenerPosicion
			// 
			this.ChkMantenerPosicion.AutoSize = true;
			this.ChkMantenerPosicion.Location = new System.Drawing.Point(15, 40);
			this.ChkMantenerPosicion.Name = "ChkMantenerPosicion";
			this.ChkMantenerPosicion.Size = new System.Drawing.Size(260, 17);
			this.ChkMantenerPosicion.TabIndex = 1;
			this.ChkMantenerPosicion.Text = "&Volver a la última posición leída al abrir un libro";
			this.ChkMantenerPosicion.UseVisualStyleBackColor = true;
			// 
			// ChkComprobarPredeterminado
			// 
			this.ChkComprobarPredeterminado.AutoSize = true;
			this.ChkComprobarPredeterminado.Location = new System.Drawing.Point(15, 65);
			this.ChkComprobarPredeterminado.Name = "ChkComprobarPredeterminado";
			this.ChkComprobarPredeterminado.Size = new System.Drawing.Size(330, 17);
			this.ChkComprobarPredeterminado.TabIndex = 2;
			this.ChkComprobarPredeterminado.Text = "&Comprobar al iniciar si es el programa predeterminado para epub";
			this.ChkComprobarPredeterminado.UseVisualStyleBackColor = true;
			// 
			// LblNombre
			// 
			this.LblNombre.AutoSize = true;
			this.LblNombre.Location = new System.Drawing.Point(15, 95);
			this.LblNombre.Name = "LblNombre";
			this.LblNombre.Size = new System.Drawing.Size(47, 13);
			this.LblNombre.TabIndex = 3;
			this.LblNombre.Text = "&Nombre:";
			// 
			// TxtNombre
			// 
			this.TxtNombre.AccessibleName = "Nombre:";
			this.TxtNombre.Location = new System.Drawing.Point(111, 95);
			this.TxtNombre.Name = "TxtNombre";
			this.TxtNombre.Size = new System.Drawing.Size(230, 20);
			this.TxtNombre.TabIndex = 4;
			// 
			// LblEmail
			// 
			this.LblEmail.AutoSize = true;
			this.LblEmail.Location = new System.Drawing.Point(15, 125);
			this.LblEmail.Name = "LblEmail";
			this.LblEmail.Size = new System.Drawing.Size(38, 13);
			this.LblEmail.TabIndex = 5;
			this.LblEmail.Text = "&E-mail:";
			// 
			// TxtEmail
			// 
			this.TxtEmail.AccessibleName = "E-mail:";
			this.TxtEmail.Location = new System.Drawing.Point(111, 125);
			this.TxtEmail.Name = "TxtEmail";
			this.TxtEmail.Size = new System.Drawing.Size(230, 20);
			this.TxtEmail.TabIndex = 6;
			// 
			// BtnAceptar
			// 
			this.BtnAceptar.AccessibleName = "Aceptar";
			this.BtnAceptar.AutoSize = true;
			this.BtnAceptar.Location = new System.Drawing.Point(15, 160);
			this.BtnAceptar.Name = "BtnAceptar";
			this.BtnAceptar.Size = new System.Drawing.Size(75, 23);
			this.BtnAceptar.TabIndex = 7;
			this.BtnAceptar.Text = "Ace&ptar";
			this.BtnAceptar.UseVisualStyleBackColor = true;
			this.BtnAceptar.Click += new System.EventHandler(this.BtnAceptar_Click);
			// 
			// BtnCancelar
			// 
			this.BtnCancelar.AccessibleName = "Cancelar";
			this.BtnCancelar.AutoSize = true;
			this.BtnCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancelar.Location = new System.Drawing.Point(105, 160);
			this.BtnCancelar.Name = "BtnCancelar";
			this.BtnCancelar.Size = new System.Drawing.Size(75, 23);
			this.BtnCancelar.TabIndex = 8;
			this.BtnCancelar.Text = "Cance&lar";
			this.BtnCancelar.UseVisualStyleBackColor = true;
			this.BtnCancelar.Click += new System.EventHandler(this.BtnCancelar_Click);
			// 
			// FrmOpciones
			// 
			this.AcceptButton = this.BtnAceptar;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BtnCancelar;
			this.ClientSize = new System.Drawing.Size(370, 195);
			this.Controls.Add(this.BtnCancelar);
			this.Controls.Add(this.BtnAceptar);
			this.Controls.Add(this.TxtEmail);
			this.Controls.Add(this.LblEmail);
			this.Controls.Add(this.TxtNombre);
			this.Controls.Add(this.LblNombre);
			this.Controls.Add(this.ChkComprobarPredeterminado);
			this.Controls.Add(this.ChkMantenerPosicion);
			this.Controls.Add(this.ChkAbrirUltimoLibro);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmOpciones";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Opciones";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.CheckBox ChkAbrirUltimoLibro;
		private System.Windows.Forms.CheckBox ChkMantenerPosicion;
		private System.Windows.Forms.CheckBox ChkComprobarPredeterminado;
		private System.Windows.Forms.Label LblNombre;
		private System.Windows.Forms.TextBox TxtNombre;
		private System.Windows.Forms.Label LblEmail;
		private System.Windows.Forms.TextBox TxtEmail;
		private System.Windows.Forms.Button BtnAceptar;
		private System.Windows.Forms.Button BtnCancelar;
	}
}
