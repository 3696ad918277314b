/*
 * Handles the reply with code "208", which carries a list of powers of attorney. The received list
 * replaces the one stored in the local organization's extended info, and the original request
 * document is marked accepted. A reply with any other root element only marks the original
 * document as failed and leaves the stored list untouched.
 */
using System;
using System.Xml;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [CourierDocPlugin]
    public class FSSEDOExchangeDovListResultPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "208";
            originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            // Decided by the root element's local name, so a namespace prefix does not affect the
            // match.
            if (xmlBody.DocumentElement.LocalName == "powerOfAttorneyList")
            {
                var realOwner = CourierEngine.Instance.LocalOrganization;

                var ownerExtInfo = realOwner.getExtInfoXml();
                var xpaList = XmlUtil.getFirstSubnodeByTagLocalName(ownerExtInfo.DocumentElement, "powerOfAttorneyList");
                
                //The first time, it may not exist
                if (xpaList == null) xpaList = XmlUtil.AppendNode(ownerExtInfo.DocumentElement, "powerOfAttorneyList", null);

                //copy <powerOfAttorney> nodes into <powerOfAttorneyList>
                xpaList.InnerXml = xmlBody.DocumentElement.InnerXml;

                RennefenLogger.infoDevMode(xpaList.OuterXml);

                //save the extInfo back into localOrg
                realOwner.extendedInfo = ownerExtInfo.InnerXml;
                // The organization is saved even when there is no original document, so the new
                // list is kept either way.
                realOwner.update();

                if (originalDocument != null)
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Запрошенный список доверенностей успешно получен", document.Id);
                    originalDocument.confirmDate = DateTime.Now;
                    originalDocument.updateDocExtState("ACCEPTED");
                    originalDocument.update();
                }
            }
            else
            {
                if (originalDocument != null)
                {
                    // The history text includes the unexpected root name, showing what actually
                    // arrived.
                    originalDocument.addDocHistoryItem("ERROR", "MAIL", "Ошибка обработки, получен неожиданный ответ " + xmlBody.DocumentElement.LocalName, document.Id);
                    originalDocument.updateDocExtState("EOD_ERROR");
                    originalDocument.update();
                }
                
            }
        }
    }
}
