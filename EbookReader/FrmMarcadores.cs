/*
 * Lists the bookmarks of one Epub and lets the user jump to or delete them. Load fills the list
 * from BookmarkUtils, with each item keeping its Bookmark in Tag, and the buttons just call the
 * menu handlers. Going to a bookmark hands it to the owning FrmPrincipal, so the form must be
 * shown with that owner.
 */
using EbookReader.Clases;
using Calderel.BookFormats.Epub;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace EbookReader {
	public partial class FrmMarcadores : Form {
        private Epub _libro;
        public FrmMarcadores(Epub l) {
            InitializeComponent();
            _libro = l;
        }

		private void MnuMarcadorEliminar_Click(object sender, EventArgs e) {
            if (LvMarcadores.SelectedItems.Count == 0) return;
            ListViewItem item = LvMarcadores.SelectedItems[0];
            // The index is kept so that a neighbour can be reselected after removal.
            int indice = LvMarcadores.SelectedIndices[0];

			Bookmark b = item.Tag as Bookmark;

			if (MessageBox.Show("¿Seguro que deseas eliminar el marcador \"" + b.Name + "\" de este libro?", "Pregunta.", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
				return;
			}
			
			
			try {
				// The stored bookmark is removed first; the list item goes only if that call
				// succeeds.
				BookmarkUtils.RemoveBookmark(b);
				item.Remove();
				if(LvMarcadores.Items.Count > 0) {
					ListViewItem nuevoItem;
					// For example, with three items and index 2 deleted, two remain and index 2 no
					// longer exists, so the last item (index 1) is selected.
					if (indice > LvMarcadores.Items.Count -1) { //El item no existe por lo que lo establezco en el último
						nuevoItem = LvMarcadores.Items[LvMarcadores.Items.Count - 1];
						nuevoItem.Focused = nuevoItem.Selected = true;
					}
					else {
						nuevoItem = LvMarcadores.Items[indice];
						nuevoItem.Focused = nuevoItem.Selected = true;
					}
				}
				// An empty list disables every go and delete action, as Load does.
				if (LvMarcadores.Items.Count == 0) {
					BtnEliminar.Enabled = BtnIr.Enabled = MnuMarcadorIr.Enabled = MnuMarcadorEliminar.Enabled = false;
				}
			}
			catch (Exception ex) {
				MessageBox.Show("Error al borrar el marcador: " + ex.Message, "¡Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        private void MnuMarcadorIr_Click(object sender, EventArgs e)
        {
			if (LvMarcadores.Items.Count == 0 || LvMarcadores.SelectedItems.Count == 0) return;
			ListViewItem item = LvMarcadores.SelectedItems[0];
            
            Bookmark b = item.Tag as Bookmark;
			FrmPrincipal owner = Owner as FrmPrincipal;
			// Navigation is done by the owner, and this form closes right after.
			owner.VeAMarcador(b, true);
            Close();
        }

        private void BtnCerrar_Click(object sender, EventArgs e)
        {
			Close();
        }

        private void BtnEliminar_Click(object sender, EventArgs e)
        {
			MnuMarcadorEliminar_Click(sender, e);
        }

        private void BtnIr_Click(object sender, EventArgs e)
        {
            MnuMarcadorIr_Click(sender, e);
        }

        private void FrmMarcadores_Load(object sender, EventArgs e)
        {
			List<Bookmark> marcadores = BookmarkUtils.GetBookmarks(_libro);
			if (marcadores.Count == 0) {
				BtnEliminar.Enabled = BtnIr.Enabled = MnuMarcadorIr.Enabled = MnuMarcadorEliminar.Enabled = false;
			}
			else {
				foreach (Bookmark b in marcadores) {
					ListViewItem item = new ListViewItem(new string[] { b.Name,b.Capitulo});
					item.Tag = b;
					LvMarcadores.Items.Add(item);
				}
				ListViewItem itempr = LvMarcadores.Items[0];
				// The first item starts focused and selected, so keyboard users land on a
				// bookmark.
				LvMarcadores.Items[0].Focused = itempr.Selected = true;
			}

        }
    }
}
