/*
 * View plugin for certificate registration documents. view builds the preview XML and runs the
 * XSLT transformer. If the transform succeeds, it opens view.htm from the engine's temp path in a
 * browser dialog; otherwise it shows an error. getPreviewDocXMLContent adds readable processing
 * status attributes to the first "Инфо" element.
 */
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using System.Xml;
using System.Windows.Forms;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class UdcRegInfoEditPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            docType = "РегистрацияСертификатов";
        }

        public override void view()
        {
            using (ViewDocForm viewForm = new ViewDocForm())
            {
                viewForm.Text = "Просмотр документа " + document.filename + " " + document.description;

                XmlDocument doc = getPreviewDocXMLContent();
                // A failed transform shows a message box and no dialog is opened.
                if (!XsltDocTransformer.transformDocument(doc.InnerXml, document, false))
                    MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                else
                {
                    // The dialog displays view.htm from the temp path, so the page shown is
                    // whatever that file holds after the transform.
                    GenericArmGUI.navigate(viewForm.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                    viewForm.ShowDialog();
                }
            }
        }

        protected override XmlDocument getPreviewDocXMLContent()
        {
            // Any exception while adding the status attributes is caught, and the base XML is
            // returned as it stands.
            XmlDocument res = base.getPreviewDocXMLContent();
            try
            {
             string state = document.state;
             string extstate = document.extState;
		        // The readable status comes from VerbosePfrDocStatePlugin and is always written
		        // when the element is found.
		        XmlUtil.setAttrValue(res.GetElementsByTagName ("Инфо")[0],
		            "СтатусОбработки", VerbosePfrDocStatePlugin.verboseState(document));
		        // The additional status is added only when the document has a non-empty extended
		        // state.
		        if (!string.IsNullOrEmpty(extstate))
		            XmlUtil.setAttrValue(res.GetElementsByTagName ("Инфо")[0],
		                "ДопСтатусОбработки", VerbosePfrExtDocStatePlugin.verboseExtState(document));
		    
            return res;
            }
            catch
            { 
            return res;
            }   

        }


    }
}
