/*
 * Document plugin with code "ATT" that keeps the stored "приложение" attachments in step with the
 * form's list view.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534 {

    using Courier.NET.engine;
    using System.Collections.Generic;
    using System.Windows.Forms;



	[CourierDocPlugin]
	public class EditFNSDocWithAttachesPlugin : EditFNSDocPlugin {
		protected override void init() {
			base.init();
			code = "ATT";
		}

        #region Attaches

		/// <summary>
		/// Names are compared upper-cased. Stored attachments missing from the list are deleted.
		/// Only list rows whose names are not yet stored are read from the path in Tag and
		/// attached, with the type from column 2.
		/// </summary>
		protected override void updateAttachments(CourierExtDocForm form) {
			CourierDocFormWithAttaches f = form as CourierDocFormWithAttaches;

			List<string> adding = new List<string>();
			List<string> existing = new List<string>();

			foreach (ListViewItem lvi in f.AttListView.Items) {
				adding.Add(lvi.Text.ToUpper());
			}

            foreach (CourierAttachment ca in document.getAttachments("приложение")) {
				if (!adding.Contains(ca.FileName.ToUpper()))
					ca.delete();

				existing.Add(ca.FileName.ToUpper());
			}

			foreach (ListViewItem lvi in f.AttListView.Items) {
				string path = lvi.Tag as string;
				if (existing.Contains(lvi.Text.ToUpper())) continue;
				document.attachFile(lvi.Text, File.ReadAllBytes(path), lvi.SubItems[2].Text, true);
			}
		}

		protected override void beforeEdit(CourierDocumentBaseForm form) {
			base.beforeEdit(form);
			CourierDocFormWithAttaches f = form as CourierDocFormWithAttaches;
            foreach (CourierAttachment ca in document.getAttachments("приложение")) {
				ListViewItem lvi = f.AttListView.Items.Add(ca.FileName);
				lvi.SubItems.Add("[В Хранилище]");
				lvi.SubItems.Add("приложение");
				// Stored rows get the attachment Id as Tag instead of a path; updateAttachments
				// skips them by name, so that Tag is never read as a path.
				lvi.Tag = ca.Id;
			}
		}

		protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode) {
			base.afterEdit(form, docnode);
			CourierDocFormWithAttaches f = form as CourierDocFormWithAttaches;
			// hasAttachments follows the list count after editing.
			document.hasAttachments = f.AttListView.Items.Count > 0;
		}

		#endregion
	}
}
