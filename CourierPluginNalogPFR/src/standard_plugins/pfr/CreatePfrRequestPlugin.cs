/*
 * Creates a payment-clarification request document. createDoc finds the insurer's PFR office,
 * fills an edit form with defaults and lets the user edit the document's XML node. It then inserts
 * the document record, writes the XML headers and the form's state, and stores the request body as
 * a file in code page 1251. The code field set at the start of createDoc decides which form
 * createEditForm builds and whether the description gets a date suffix. getAvailableRecipients
 * runs before any form is shown, and its first result supplies both the office code in the form
 * and the recipient id in document.init.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CourierPluginNalogPFR.standard_plugins.pfr.utochplat;
using Courier.NET.engine;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.VisualComponents;
using Courier.NET.standard_plugins;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class CreatePfrRequestPlugin : DefaultCreateDocPlugin
    {
        protected override void init()
        {
            docType = "УточнениеПлатежей";
            AvailableRecipientType = "";
        }


        /// <summary>
        /// Returns null if the user cancels the form, otherwise the id of the inserted document.
        /// </summary>
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // Must be set before createEditForm, which reads this field rather than its parameter.
            this.code = code;
            document = new CourierDocument(((MelveLin.engine.GenericArmEngine)engine).getDBConnection(), engine);

            // Throws if the office code is blank or matches no abonent; only the first match is
            // used below.
            List<CourierAbonent> recipients = this.getAvailableRecipients();

            using (EditPfrZaprosRaschetForm cdf = createEditForm())
            {
                cdf.RegNumEdit.setValue(engine.LocalOrganization.code);
                cdf.UPFRCodeEdit.setValue(recipients[0].code);
                cdf.AnswerCodeEdit.setValue(code);
                // The request date cannot be in the future and defaults to today with no time
                // part.
                cdf.DatePicker.MaxDate = DateTime.Now;
                cdf.DatePicker.Value = DateTime.Now.Date;

                // The file name is "запрос" plus a dashless GUID plus ".xml", so each request gets
                // a distinct name; the document is set up in memory before the form edits its XML
                // node.
                document.init(docType, code, version, "запрос" + MelveLin.util.TextUtils.getGUIDNoDashes() + ".xml", "",
                    engine.LocalOrganization.Id, recipients[0].Id, "CHECKED");
                selectGroupForPrimaryDocument(false, false);
                // Cancelling returns before insert, so no record, content or file is written.
                if (!cdf.edit(document.getDocumentXmlNode()))
                    return null;

                document.description = cdf.Description;
                // Only code "1" adds the date, e.g. description "X" becomes "X на " followed by
                // the short date string.
                if (code == "1")
                    document.description += " на " + cdf.DatePicker.Value.ToShortDateString();
                // Insert comes before writeFile, which stores the body under document.Id.
                document.insert();

                generateXmlHeaders(cdf);

                XmlDocument cont = new XmlDocument();
                // The transport body is a single "запрос" root element that the form's panel
                // fills.
                XmlElement docCont = XmlUtil.AppendNode(cont, "запрос");
                cdf.mainRequestPanel.writeXMLForTransport(docCont);

                byte[] mainDocContent = XmlUtil.getXmlByteArray(cont, System.Text.Encoding.GetEncoding(1251));
                engine.getFileStore().writeFile(document.Id, document.filename, mainDocContent);
            }

            ((MelveLin.GUI.GenericArmGUI)engine.getGUI()).MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
            // The history entry is added only after the record, headers and file are all written.
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            return document.Id;
        }


        /// <summary>
        /// Code "1" gives the base form, "2" the FIO/SNILS subclass, and any other code null.
        /// </summary>
        protected virtual EditPfrZaprosRaschetForm createEditForm()
        {
            if (code == "1") return new EditPfrZaprosRaschetForm();
            else if (code == "2") return new EditPfrZaprosFioSnilsForm();
            else return null;

        }

        /**
         * Генерует Xml-заголовки документа.
         * @param cdf - форма, из которой извлекаются значения для заполнения тела документа
         */
        protected virtual void generateXmlHeaders(EditPfrZaprosRaschetForm cdf)
        {
            // Builds fresh headers, marks the source as "CREATED", saves the form's control state
            // into the main group node, adds the exchange id, then stores the whole XML with the
            // document.
            XmlDocument docContent = document.generateXmlHeaders();
            XmlNode mainDocGroupNode = document.getDocumentXmlNode(docContent);
            XmlUtil.setAttrValue(mainDocGroupNode, "Источник", "CREATED");

            cdf.mainRequestPanel.saveControlsState(mainDocGroupNode);
            addExchangeIdAttribute(document, docContent);
            document.insertDocContentXML(docContent);
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            // Only abonents whose type is exactly "Страхователь" may use this plugin.
            return (abn.type.Equals("Страхователь"));
        }

        public override List<CourierAbonent> getAvailableRecipients()
        {
            // The office is found through the local organisation's "КодУчасткаПФР" property,
            // matched against ABN_CODE among non-deleted abonents and ordered by code.
            string upfrkod = CourierEngine.Instance.LocalOrganization.getExtProperty("КодУчасткаПФР");
            if (string.IsNullOrWhiteSpace(upfrkod)) throw new Exception("Не заполнен УПФР в настройках Страхователя!");

            List<CourierAbonent> recipients = CourierAbonent.getAll<CourierAbonent>("(ABN_CODE=@param1) AND ABN_DELETED=0", "ABN_CODE", new object[] { upfrkod });
            if(recipients.Count==0) throw new Exception("Не найден УПФР с номером участка "+upfrkod);
            return recipients;
        }

    }
}
