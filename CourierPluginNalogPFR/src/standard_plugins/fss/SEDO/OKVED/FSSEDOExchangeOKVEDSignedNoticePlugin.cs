/*
 * Handles incoming FSS message code 31 by storing each signedNotice element of the body as a
 * document attachment. The bytes are base64-decoded from the notice's content element. A missing
 * or empty name becomes "Приложение" plus a dashless GUID.
 */
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Collections.Generic;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOExchangeOKVEDSignedNoticePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "31";
        }

        protected override void saveAttachments(XmlDocument xmlBody)
        {
            // fixAttName is given this same set for every notice in the message, not a fresh set
            // per notice.
            HashSet<string> attNames = new HashSet<string>();

            var signedNotices = xmlBody.GetElementsByTagName("signedNotice", "*");

            foreach (XmlNode att in signedNotices)
            {
                saveAttFromNode(attNames, att);
            }
        }

        protected override void saveAttFromNode(HashSet<string> attNames, XmlNode attNode)
        {
            XmlNode attCont = XmlUtil.getFirstSubnodeByTagLocalName(attNode, "content");
            byte[] attBytes = System.Convert.FromBase64String(attCont.InnerText);

            string attName = XmlUtil.getFirstSubnodeByTagLocalName(attNode, "name")?.InnerText;
            if (string.IsNullOrEmpty(attName))
                attName = "Приложение " + TextUtils.getGUIDNoDashes();

            attName = fixAttName(attName, attNames);

            document.attachFile(attName, attBytes, "Приложение");
        }
    }
}
