namespace EbookReader {
    partial class EbookEditor {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.WbContenido = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // WbContenido
            // 
            this.WbContenido.AccessibleRole = System.Windows.Forms.AccessibleRole.StaticText;
            this.WbContenido.AllowWebBrowserDrop = false;
            this.WbContenido.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WbContenido.Location = new System.Drawing.Point(0, 0);
            this.WbContenido.MinimumSize = new System.Drawing.Size(20, 20);
            this.WbContenido.Name = "WbContenido";
            this.WbContenido.ScriptErrorsSuppressed = true;
            this.WbContenido.Size = new System.Drawing.Size(690, 487);
            this.WbContenido.TabIndex = 0;
            // 
            // EbookEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.WbContenido);
            this.Name = "EbookEditor";
            this.Size = new System.Drawing.Size(703, 400);
            this.Load += new System.EventHandler(this.EbookEditor_Load);
            this.Enter += new System.EventHandler(this.EbookEditor_Enter);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser WbContenido;
    }
}
