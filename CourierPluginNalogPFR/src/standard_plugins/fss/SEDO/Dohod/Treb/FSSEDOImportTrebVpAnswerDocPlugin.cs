/*
 * Imports a response file from disk as a document with code "ОтветНаТребПоВП" and message type
 * "314", and checks it with FSSEDOCheckTrebVpAnswerDocPlugin. addExtraHeaders rereads the original
 * file, copies its idMessage into the header and uses it to link the new document to its parent.
 */
using System.Xml;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Windows.Forms;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Treb
{
    [CourierDocPlugin]
    public class FSSEDOImportTrebVpAnswerDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ОтветНаТребПоВП";
            messageType = "314";
            maxContentLength = 166666666;
        }

        protected override bool customCheck(string filename)
        {
            // No extra check here: every file passes, leaving validation to the check plugin.
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckTrebVpAnswerDocPlugin();
        }


        public override string getFileDialogFilter()
        {
            return FSSEDOReference.getSubjectFSS(messageType) + "|responseDocVp_*.xml|Все XML-файлы|*.xml";
        }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            XmlNode docRoot = document.getDocumentXmlNode(xml);
            XmlDocument originalXml = new XmlDocument();
            originalXml.Load(originalFileName);
            // When this returns null or empty, no lookup is made and the document stays unlinked.
            string idMessage = addXmlDocHeaderFromIncomingTag(originalXml, docRoot, "idMessage", "*", "");

            if (!string.IsNullOrEmpty(idMessage))
            {
                // The parent must be an incoming document addressed to the local organization
                // whose GUID equals idMessage; both related ids then point to it, and update saves
                // them.
                var parentDoc = CourierDocument.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1 AND DOC_GUID=@param2", engine.LocalOrganization.Id, idMessage);

                if (parentDoc != null)
                {
                    document.relatedOriginalDocId = document.relatedDocId = parentDoc.Id;
                    document.update();
                    
                }
            }

        }



    }
}
