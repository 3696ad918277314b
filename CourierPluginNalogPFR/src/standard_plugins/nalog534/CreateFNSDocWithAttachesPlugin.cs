/*
 * Extends document creation with files listed on the form. After the base insert, each listed file
 * is read from disk and attached to the new document, and then a hook that does nothing here runs.
 */
using System;
using System.IO;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.standard_actions;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPluginAttribute]
    public class CreateFNSDocWithAttachesPlugin : CreateFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ATT";
        }

        protected override void afterDocumentInserted(CourierDocumentBaseForm form)
        {
            // The form must be a CourierDocFormWithAttaches, otherwise attform is null and the
            // loop below fails.
            CourierDocFormWithAttaches attform = form as CourierDocFormWithAttaches;
            base.afterDocumentInserted(form);
            foreach (System.Windows.Forms.ListViewItem item in attform.AttListView.Items)
            {
                string filename = item.Tag as String;
                // Each item's Tag holds a file path read whole into memory, its Text gives the
                // attachment name, and the text of its third column is passed along with them.
                document.attachFile(item.Text, File.ReadAllBytes(filename), item.SubItems[2].Text, true);
            }
            addAttachmentsInfoToXML(attform); 
        }

        protected virtual void addAttachmentsInfoToXML(CourierDocFormWithAttaches attform)
        { }
    }
}
