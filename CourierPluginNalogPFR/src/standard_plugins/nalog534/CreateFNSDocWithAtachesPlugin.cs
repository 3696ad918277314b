/*
 * Creates FNS documents with the code ATT that carry files picked by the user. After the base
 * plugin inserts the document, each entry in the form's attachment list is read from disk and
 * attached. The overridable addAttachmentsInfoToXML hook, which does nothing here, may then record
 * the attachments in the document XML.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System.Windows.Forms;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class CreateFNSDocWithAtachesPlugin : CreateFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            // The base init runs first, so this ATT code replaces whatever code it set.
            code = "ATT";
        }

        protected override void afterDocumentInserted(CourierDocumentBaseForm form)
        {
            CourierDocFormWithAttaches attform = form as CourierDocFormWithAttaches;
            // Base insertion runs before attaching, so the document exists when files are added to
            // it.
            base.afterDocumentInserted(form);
            // сохранить файлы
            foreach (ListViewItem item in attform.AttListView.Items)
            {
                // Each item keeps the file path in Tag and the display name in Text, and passes
                // its third column to attachFile.
                string filepath = item.Tag as string;
                document.attachFile(item.Text, File.ReadAllBytes(filepath), item.SubItems[2].Text, true);
            }
            addAttachmentsInfoToXML(attform);
        }

        /// <summary>
        /// заполняет раздел ПРИЛОЖЕНИЙ при наличии
        /// переопределить для конкретных видов документов основным плагином.
        /// </summary>
        /// <param name="attform"></param>
        protected virtual void addAttachmentsInfoToXML(CourierDocFormWithAttaches attform)
        {
            return;
        }
    }
}
