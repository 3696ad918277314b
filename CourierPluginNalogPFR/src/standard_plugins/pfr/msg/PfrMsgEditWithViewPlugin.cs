/*
 * Adds a printable preview to PFR message editing under code "VIEW": view renders the document
 * through an XSLT transform and shows the result in a modal browser window titled with the file
 * name and description.
 */
using System.Windows.Forms;
using System.Xml;

using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgEditWithViewPlugin : PfrMsgEditPlugin
    {
        protected override void init()
        {
            base.init();
            code = "VIEW";
        }

        public override void view()
        {
            using (ViewDocForm view = new ViewDocForm())
            {
                view.Text = "Просмотр документа " + document.filename + " " + document.description;
                XmlDocument preview = getPreviewDocXMLContent();
                // On failure only a message box is shown; on success the browser opens view.htm in
                // TempPath.
                if (!XsltDocTransformer.transformDocument(preview.InnerXml, document, false))
                {
                    MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                }
                else
                {
                    GenericArmGUI.navigate(view.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                    view.ShowDialog();
                }
            }
        }

        protected override XmlDocument getPreviewDocXMLContent()
        {
            // The base preview is returned as is; the base call sits outside the try, so its
            // exceptions reach the caller.
            XmlDocument xml = base.getPreviewDocXMLContent();
            try
            {
                return xml;
            }
            catch
            {
                return xml;
            }
        }

    }
}
