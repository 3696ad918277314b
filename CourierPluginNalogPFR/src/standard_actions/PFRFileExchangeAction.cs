/*
 * Adapts the standard file exchange for the pension-fund channel. Outgoing files are named from
 * the local account code, the recipient's subject identifier and the document GUID. Incoming
 * containers are parsed as PFRUniContainer, and incoming senders are looked up in the abonent
 * table and checked by type and area code.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using MelveLin.transport;
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class PFRFileExchangeAction : Courier.NET.standard_actions.StandardFileExchangeAction
    {
        protected virtual string localOrganizationCode
        {
            get
            {
                return currentAccount.code;
            }
        }

        protected virtual string DefaultRemoteOrgCode
        {
            get
            {
                return currentAccount.getExtProperty("КодУчасткаПФР");
            }
        }

        protected override string getOutcomingFileName(CourierDocument doc)
        {
            CourierAbonent recipient = doc.getRecipient();
            // For example, account code "A", recipient identifier "B" and GUID "G" give
            // "A_B_G.zip".
            return localOrganizationCode + "_" + PfrExchangeDocPlugin.getSubjectIdentifier(recipient) + "_" + doc.GUID + ".zip";
        }

        protected override UniFormatContainer createIncomingContainer(string filename, byte[] containerBytes)
        {
            return new PFRUniContainer(filename, containerBytes);
        }

        protected override void afterIncomingMsgProcessed(CourierDocument doc)
        {
            receivedMsgSubjects.Add(doc.description);
        }
        
        protected override CourierAbonent getRemoteAbonentForCode(string code)
        {
            string newcode = code;
            // Apostrophes are stripped from the code before the query. Only non-deleted abonents
            // match, and when several match the first one is used.
            List<CourierAbonent> senders = AGenericDBRecord.getAll<CourierAbonent>(
                "ABN_CODE=@param1 AND ABN_DELETED=CAST(0 as bit) ", "", newcode.Replace("'", ""));
            if (senders.Count == 0) return null;

            CourierAbonent sendersIN = senders[0];
            string defaultRemoteCode = currentAccount.getExtProperty("КодУчасткаПФР");

            // Only abonents of type "ПФР" or "УДЦ" are accepted as senders. Any other type aborts
            // processing with an exception.
            if (!sendersIN.type.Equals("ПФР") && !sendersIN.type.Equals("УДЦ"))
                throw new Exception("Тип абонента-отправителя " + sendersIN.type + " не является ни УПФР, ни УДЦ!");
            // A "ПФР" sender's code must start with the account's КодУчасткаПФР property. "УДЦ"
            // senders skip this check.
            if (sendersIN.type.Equals("ПФР") && !newcode.StartsWith(defaultRemoteCode))
                throw new Exception("Код ПФР " + code + " не относится к участку " + newcode + " для абонента " + currentAccount.Name);
            return sendersIN;
            
        }

    }
}
