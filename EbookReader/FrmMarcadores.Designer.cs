namespace EbookReader {
	partial class FrmMarcadores {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.LblMarcadores = new System.Windows.Forms.Label();
			this.LvMarcadores = new System.Windows.Forms.ListView();
			this.LvColNombre = new System.Windows.Forms.ColumnHeader();
			this.LvColCapitulo = new System.Windows.Forms.ColumnHeader();
			this.MnuMarcador = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.MnuMarcadorIr = new System.Windows.Forms.ToolStripMenuItem();
			this.MnuMarcadorEliminar = new System.Windows.Forms.ToolStripMenuItem();
			this.BtnIr = new System.Windows.Forms.Button();
			this.BtnEliminar = new System.Windows.Forms.Button();
			this.BtnCerrar = new System.Windows.Forms.Button();
			this.MnuMarcador.SuspendLayout();
			this.SuspendLayout();
			// 
			// LblMarcadores
			// 
			this.LblMarcadores.AccessibleName = "Marcadores:";
			this.LblMarcadores.AutoSize = true;
			this.LblMarcadores.Location = new System.Drawing.Point(0, 0);
			this.LblMarcadores.Name = "LblMarcadores";
			this.LblMarcadores.Size = new System.Drawing.Size(69, 13);
			this.LblMarcadores.TabIndex = 0;
			this.LblMarcadores.Text = "&Marcadores: ";
			// 
			// LvMarcadores
			// 
			this.LvMarcadores.AccessibleName = "Marcadores:";
			this.LvMarcadores.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.LvColNombre,
			this.LvColCapitulo});
			this.LvMarcadores.ContextMenuStrip = this.MnuMarcador;
			this.LvMarcadores.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.LvMarcadores.Location = new System.Drawing.Point(111, 15);
			this.LvMarcadores.MultiSelect = false;
			this.LvMarcadores.Name = "LvMarcadores";
			this.LvMarcadores.Size = new System.Drawing.Size(170, 97);
			this.LvMarcadores.TabIndex = 1;
			this.LvMarcadores.UseCompatibleStateImageBehavior = false;
			this.LvMarcadores.View = System.Windows.Forms.View.Details;
			// 
			// LvColNombre
			// 
			this.LvColNombre.Text = "Nombre";
			// 
			// LvColCapitulo
			// 
			this.LvColCapitulo.Text = "Capítulo";
			// 
			// MnuMarcador
			// 
			this.MnuMarcador.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.MnuMarcadorIr,
			this.MnuMarcadorEliminar});
			this.MnuMarcador.Name = "MnuMarcador";
			this.MnuMarcador.Size = new System.Drawing.Size(145, 48);
			// 
			// MnuMarcadorIr
			// 
			this.MnuMarcadorIr.AccessibleName = "Ir a marcador";
			this.MnuMarcadorIr.Name = "MnuMarcadorIr";
			this.MnuMarcadorIr.Size = new System.Drawing.Size(144, 22);
			this.MnuMarcadorIr.Text = "&Ir a marcador";
			this.MnuMarcadorIr.Click += new System.EventHandler(this.MnuMarcadorIr_Click);
			// 
			// MnuMarcadorEliminar
			// 
			this.MnuMarcadorEliminar.AccessibleName = "Eliminar";
			this.MnuMarcadorEliminar.Name = "MnuMarcadorEliminar";
			this.MnuMarcadorEliminar.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.MnuMarcadorEliminar.Size = new System.Drawing.Size(144, 22);
			this.MnuMarcadorEliminar.Text = "&Eliminar";
			this.MnuMarcadorEliminar.Click += new System.EventHandler(this.MnuMarcadorEliminar_Click);
			// 
			// BtnIr
			// 
			this.BtnIr.AccessibleName = "Ir al marcador";
			this.BtnIr.AutoSize = true;
			this.BtnIr.Location = new System.Drawing.Point(15, 127);
			this.BtnIr.Name = "BtnIr";
			this.BtnIr.Size = new System.Drawing.Size(81, 23);
			this.BtnIr.TabIndex = 2;
			this.BtnIr.Text = "&Ir al marcador";
			this.BtnIr.UseVisualStyleBackColor = true;
			this.BtnIr.Click += new System.EventHandler(this.BtnIr_Click);
			// 
			// BtnEliminar
			// 
			this.BtnEliminar.AccessibleName = "Eliminar marcador";
			this.BtnEliminar.Location = new System.Drawing.Point(111, 127);
			this.BtnEliminar.Name = "BtnEliminar";
			this.BtnEliminar.Size = new System.Drawing.Size(75, 23);
			this.BtnEliminar.TabIndex = 3;
			this.BtnEliminar.Text = "&Eliminar marcador";
			this.BtnEliminar.UseVisualStyleBackColor = true;
			this.BtnEliminar.Click += new System.EventHandler(this.BtnEliminar_Click);
			// 
			// BtnCerrar
			// 
			this.BtnCerrar.AccessibleName = "Cerrar";
			this.BtnCerrar.AutoSize = true;
			this.BtnCerrar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCerrar.Location = new System.Drawing.Point(206, 127);
			this.BtnCerrar.Name = "BtnCerrar";
			this.BtnCerrar.Size = new System.Drawing.Size(75, 23);
			this.BtnCerrar.TabIndex = 4;
			this.BtnCerrar.Text = "&Cerrar";
			this.BtnCerrar.UseVisualStyleBackColor = true;
			this.BtnCerrar.Click += new System.EventHandler(this.BtnCerrar_Click);
			// 
			// FrmMarcadores
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BtnCerrar;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Controls.Add(this.BtnCerrar);
			this.Controls.Add(this.BtnEliminar);
			this.Controls.Add(this.BtnIr);
			this.Controls.Add(this.LvMarcadores);
			this.Controls.Add(this.LblMarcadores);
			this.Name = "FrmMarcadores";
			this.Text = "Marcadores";
			this.Load += new System.EventHandler(this.FrmMarcadores_Load);
			this.MnuMarcador.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label LblMarcadores;
		private System.Windows.Forms.ListView LvMarcadores;
		private System.Windows.Forms.ColumnHeader LvColNombre;
		private System.Windows.Forms.ColumnHeader LvColCapitulo;
		private System.Windows.Forms.Button BtnIr;
		private System.Windows.Forms.Button BtnEliminar;
		private System.Windows.Forms.Button BtnCerrar;
		private System.Windows.Forms.ContextMenuStrip MnuMarcador;
		private System.Windows.Forms.ToolStripMenuItem MnuMarcadorIr;
		private System.Windows.Forms.ToolStripMenuItem MnuMarcadorEliminar;
	}
}
