/*
 * Imports an application file for document type "ФССЭДО", code "ЗаявлСправРасч", message type
 * "317". The message type also picks the label of the file dialog's first filter. Validation is
 * handed to FSSEDOCheckApplicationDocPlugin. Extra headers copy the original file's idMessage into
 * the document.
 */
using System.Xml;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
    /// <summary>
    /// Плагин импорта документа "Заявка на получение документов"
    /// </summary>
    [CourierDocPluginAttribute]
    public class FSSEDOImportApplicationDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ЗаявлСправРасч";
            messageType = "317";
        }

        /// <summary>
        /// No checks beyond the base ones, so every file passes this step.
        /// </summary>
        protected override bool customCheck(string filename)
        {
            // Дополнительные проверки конкретного вида документа
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckApplicationDocPlugin();
        }

        public override string getFileDialogFilter()
        {
            // Two label|pattern pairs: the first matches only "Application_*.xml" files, the
            // second matches any XML file.
            return FSSEDOReference.getSubjectFSS(messageType) + "|Application_*.xml|Все XML-файлы|*.xml";
        }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);

            XmlNode root = document.getDocumentXmlNode(xml);

            XmlDocument xApp = new XmlDocument();
            // The id comes from the original file on disk, not from the xml argument.
            xApp.Load(originalFileName);
            XmlNode nodeApp = xApp.GetElementsByTagName("Application", "*")[0];
            // With "*" as the namespace, idMessage is found whatever namespace it is in.
            string messageId = XmlUtil.getNodeInnerText(xApp, "idMessage", "*");
            document.addXmlDocHeader(root, "idMessage", messageId, true);
        }
    }
}
