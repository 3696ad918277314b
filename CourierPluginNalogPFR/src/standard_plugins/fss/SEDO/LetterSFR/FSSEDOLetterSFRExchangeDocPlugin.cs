/*
 * Processes an incoming exchange message with code 1001 that carries an appeal. The first
 * appealTitle element, if any, becomes the document description, and each appealFile node is
 * decoded and attached as an Приложение file. No confirmation is produced for this code.
 */
using System.Linq;
using System.Xml;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

using System.Collections.Generic;

using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.VisualComponents;


namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    /// <summary>
    /// Обработка транспортного файла Обращения
    /// </summary>
    public class FSSEDOLetterSFRExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "1001";
        }

        /// <summary>
        /// The empty override replaces the base confirmation step, so nothing is sent back for this
        /// message.
        /// </summary>
        protected override void createConfirmation()
        {
            //no confirmation
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNodeList tempRes = xmlBody.GetElementsByTagName("appealTitle", "*");
            if (tempRes.Count > 0)
                document.description = tempRes[0].InnerText;
            saveAttachments(xmlBody);
        }

        private void saveAttachments(XmlDocument xmlBody)
        {
            HashSet<string> attNames = new HashSet<string>();
            List<XmlNode> attList = XmlUtil.getSubnodesByLocalName(xmlBody.DocumentElement, "appealFile");
            foreach (XmlNode attNode in attList)
            {
                saveAttFromNode(attNames, attNode);
            }
        }

        private void saveAttFromNode(HashSet<string> attNames, XmlNode attNode)
        {
            XmlNode contentNode = XmlUtil.getFirstSubnodeByTagLocalName(attNode, "content");
            // The text is split on commas and only the last piece is Base64-decoded, so content
            // shaped like header,payload yields payload, and text without commas is decoded whole.
            string[] contentValues = contentNode.InnerText.Split(",".ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
            byte[] content = System.Convert.FromBase64String(contentValues.Last());
            string attName = XmlUtil.getFirstSubnodeByTagLocalName(attNode, "fileName")?.InnerText;
            if (string.IsNullOrEmpty(attName))
                attName = "Приложение " + TextUtils.getGUIDNoDashes();
            // One name set is shared by all appealFile nodes of a message, so fixAttName can
            // compare each name with those already used.
            attName = FSSEDOIncomingDocExchangePlugin.fixAttName(attName, attNames);
            document.attachFile(attName, content, "Приложение", true);
        }
    }
}
