/*
 * Builds an outgoing taxpayer letter in one pass. It lists tax-authority recipients, shows
 * NPLetter534Form, then creates and inserts the document record. Next it writes the letter XML to
 * the file store, adds Subject and Body to the headers, and stores each attachment and a history
 * entry. Files queued by addFiles are merged with those picked in the form. Both the version
 * string and the letter class are chosen by comparing getDate503 with today.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.mns.Format534;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    /// <summary>
    /// Создание письма (обращения) налогоплательщика в налоговый орган по 534-му формату: тема,
    /// текст и вложения из формы NPLetter534Form; основной документ - XML письма (PismoNP534Doc),
    /// тема - в заголовке Subject (из нее строится описание при подписании).
    /// </summary>
    [CourierDocPlugin]
    public class CreateNpLetterPlugin : DefaultCreateDocPlugin
    {
        /// <summary>
        /// Filled by addFiles before createDoc; creating a letter reads this list but does not
        /// empty it.
        /// </summary>
        private List<string> filesToAttach = new List<string>();

        protected override void init()
        {
            base.init();
            docType = ExchangeNpLetterDocPlugin.COURIER_DOCTYPE;
            AvailableRecipientType = "НО";
            checkRecipientEmailDomain = true;
        }

        /// <summary>
        /// Дата перехода на формат писем 5.03 (настройка NPLetter/Date503)
        /// </summary>
        public static DateTime getDate503()
        {
            // The third argument is the fallback value passed to getDateSetting.
            return CourierEngine.Instance.getDateSetting("NPLetter", "Date503", new DateTime(2015, 1, 1));
        }

        /// <summary>
        /// Файлы, прикладываемые к создаваемому письму (импорт неформализованных документов)
        /// </summary>
        public void addFiles(List<string> files)
        {
            filesToAttach.AddRange(files);
        }

        public int? createDoc(string doctype)
        {
            // Short overload: no code, no version and no document to clone.
            return createDoc(doctype, "", "", null);
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            return abn.type == "НП";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // With no recipient there is nothing to address, so creation stops with an error.
            List<CourierAbonent> recipients = getAvailableRecipients();
            if (recipients == null || recipients.Count == 0)
            {
                CourierGUI.Instance.showErrorMessage("Не найдено налоговых органов - получателей писем!");
                return null;
            }
            using (NPLetter534Form cdf = new NPLetter534Form())
            {
                cdf.Text = "Письмо в налоговый орган";
                foreach (CourierAbonent r in recipients)
                    cdf.RcptBox.Items.Add(r.code + " " + r.Name);
                string myNO = engine.LocalOrganization.getExtProperty("КодНО");
                // FindIndex gives -1 when no recipient has the organisation's own КодНО, and
                // Math.Max turns that into 0, so the first recipient is preselected. The combo
                // items are added in recipient order, so SelectedIndex maps straight back into
                // recipients.
                cdf.RcptBox.SelectedIndex = Math.Max(0, recipients.FindIndex(r => r.code == myNO));
                if (cdf.ShowDialog() != DialogResult.OK)
                    return null;

                CourierAbonent rcpt = recipients[cdf.RcptBox.SelectedIndex];
                document = new CourierDocument(engine.getDBConnection(), engine);
                // Version "5.03" applies from the switch date on, otherwise "5.02"; the same test
                // below picks the matching letter class.
                document.init(ExchangeNpLetterDocPlugin.COURIER_DOCTYPE, "", getDate503() <= DateTime.Now.Date ? "5.03" : "5.02",
                    generateFileName(rcpt), cdf.SubjectBox.Text, engine.LocalOrganization.Id, rcpt.Id, "CHECKED");
                document.GUID = TextUtils.getGUIDNoDashes();
                // The record is inserted before any content is written, because the file store and
                // the attachments are keyed by document.Id.
                document.insert();

                // The queued list is copied so that this form's attachments are not added to it.
                List<string> files = new List<string>(filesToAttach);
                files.AddRange(cdf.getAttachments());
                PismoNP534Doc letter = getDate503() <= DateTime.Now.Date ? new PismoNP534Doc() : new PismoNP534Doc_502();
                // The XML file id is the generated file name without ".xml".
                letter.idFile = Path.GetFileNameWithoutExtension(document.filename);
                letter.TaxCode = rcpt.code;
                letter.Subject = cdf.SubjectBox.Text.Trim();
                letter.LetterText = cdf.MsgTextBox.Text.Trim();
                // Only bare file names go into the letter; the full paths are kept for reading the
                // bytes below.
                foreach (string f in files)
                    letter.AttachmentNames.Add(Path.GetFileName(f));
                engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(letter.generateXml()));

                XmlDocument headers = document.generateXmlHeaders();
                XmlNode docNode = document.getDocumentXmlNode(headers);
                // Marks the document as created locally.
                XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
                XmlUtil.AppendNode(docNode, "Subject", letter.Subject);
                XmlUtil.AppendNode(docNode, "Body", letter.LetterText);
                document.insertDocContentXML(headers);

                foreach (string f in files)
                    document.attachFile(Path.GetFileName(f), File.ReadAllBytes(f), "приложение", false);
                document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
                return document.Id;
            }
        }

        /// <summary>
        /// Имя файла письма: IU_OBRNP_НО_ИНН[КПП]_дата_GUID.xml
        /// </summary>
        protected string generateFileName(CourierAbonent rcpt)
        {
            CourierAbonent me = engine.LocalOrganization;
            // A 10-digit code gets the КПП appended and a 12-digit code does not: code 1234567890
            // with КПП 123456789 gives 1234567890123456789.
            string np = me.code + (me.code.Length == 10 ? me.getExtProperty("КПП") : "");
            // The date part is today as yyyyMMdd, and the GUID makes names unique; Guid.ToString()
            // keeps its dashes.
            return "IU_OBRNP_" + rcpt.code + "_" + np + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        }
    }
}
