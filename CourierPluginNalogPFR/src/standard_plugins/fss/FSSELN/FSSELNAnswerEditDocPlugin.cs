/*
 * Edits answers to sick-leave records: it refuses documents marked as imported and gives the
 * viewer only the parse-reestr response element. After the form closes, it replaces the stored
 * file with the transport XML the form generates.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MelveLin;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierNETLib;
using Courier.NET.VisualComponents;
using Microsoft.Win32;
using CourierNETLib.DB;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using System.Text;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNAnswerEditDocPlugin : FSSELNEditDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = "ЭЛН_Ответ";
        }

        /// <summary>
        /// Filled from the DoverGUID header on each edit call, before the base edit opens the form.
        /// </summary>
        protected string doverGUID = "";
        
        public override bool edit()
        {
            XmlNode node = document.getDocumentXmlNode();
            // Imported documents can only be replaced by a new import, never edited in the form.
            if (XmlUtil.getAttrValue(node, "Источник") == "IMPORTED")
            {
                ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Данный документ был импортирован из внешнего ПО и не может быть отредактирован.\r\n" + 
                                                                        "Вы можете загрузить новую отредактированную версию из файловой системы.");
                return false;
            }

            doverGUID = document.getHeader("DoverGUID");

            return base.edit();
        }

        /// <summary>
        /// Shows the viewer only the prParseReestrFile element in that WSDL namespace, re-encoded
        /// as UTF-8; the stored file must contain this element.
        /// </summary>
        protected override byte[] fixDocContent()
        {
            using (MemoryStream ms = new MemoryStream(document.getFile()))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(ms);

                XmlNode response = xmlDoc.GetElementsByTagName("prParseReestrFile", "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl")[0];
                return Encoding.UTF8.GetBytes(response.OuterXml);
            }
        }

        protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
        {
            base.afterEdit(form, docnode);

            FSSELNEditForm frm = (FSSELNEditForm)form;

            // The form must be an FSSELNEditForm that implements IGeneratingTransportXml, or the
            // casts throw; its output overwrites the stored file under the same name.
            engine.getFileStore().writeFile(document.Id, document.filename, ((IGeneratingTransportXml)frm).generateTransportXml());
        }

        protected override void beforeEdit(CourierDocumentBaseForm form)
        {
            // Only the description is copied to the form; the base beforeEdit is not called here.
            form.Description = document.description;
        }
    }
}
