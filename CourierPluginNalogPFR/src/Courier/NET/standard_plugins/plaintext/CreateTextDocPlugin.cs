/*
 * Creates a TEXT document for a tax office recipient from a form. The file name is generated from
 * the local organization's codes and the recipient code. The XML section holds the trimmed text.
 * The stored file is the subject and text in Windows-1251, and a .desc attachment carries the
 * subject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog;

namespace Courier.NET.standard_plugins.plaintext
{
    [CourierDocPlugin()]
    public class CreateTextDocPlugin : DefaultCreateDocPlugin
    {
        public override int? createDoc(String doctype, String code, string version, CourierDocument docToClone)
        {
            // Set before fillRecipientsList so only НО abonents are listed.
            this.AvailableRecipientType = "НО";

			using (CreateTextDocForm cdf = new CreateTextDocForm())
			{
                cdf.MsgTextBox.ReadOnly = false;
                cdf.MsgTextBox.BackColor = System.Drawing.Color.White;

                List<CourierAbonent> recipients = fillRecipientsList(cdf.RcptBox);

                if (recipients.Count == 0)
                {
                    MessageBox.Show("Не найдено абонентов для такого типа сообщений!");
                    return null;
                }

                if (cdf.ShowDialog() != DialogResult.OK)
                    return null;

                document = new CourierDocument(engine.getDBConnection(), engine);
                CourierAbonent selectedRecipient = recipients[cdf.RcptBox.SelectedIndex];
                // Generated before init because the same name is the document's filename and the
                // file store key.
                string filename = generateFileName(selectedRecipient.code);
				document.init(docType, code, version, filename, "Текстовый файл",
					this.engine.LocalOrganization.Id, selectedRecipient.Id, "CHECKED");
				document.description = cdf.SubjectBox.Text.Trim();
			    document.insert();

			    // Создадим XML-секцию
			    XmlDocument MsgContentXMLDoc = document.generateXmlHeaders();
			    XmlNode docNode = document.getDocumentXmlNode(MsgContentXMLDoc);
			    MelveLin.util.XmlUtil.setAttrValue(docNode, "Источник", "CREATED");
                    
                XmlNode mcNode = MsgContentXMLDoc.CreateElement("Содержимое");
				mcNode.AppendChild(MsgContentXMLDoc.CreateTextNode(cdf.MsgTextBox.Text.Trim()));
                docNode.AppendChild(mcNode);
                document.insertDocContentXML(MsgContentXMLDoc);
            
				// Сохнаняем файл в хранилище
                byte[] buffer = Encoding.GetEncoding(1251).GetBytes(cdf.SubjectBox.Text.Trim() +
						"\r\n" + cdf.MsgTextBox.Text);
				engine.Filestore.writeFile(document.Id, filename, buffer);
				// The description attachment is named after the main file plus .desc, and its
				// content is the subject with .txt appended.
				document.attachFile(filename + ".desc", Encoding.GetEncoding(1251).GetBytes(cdf.SubjectBox.Text.Trim() + ".txt"),
                                    "Описание", false);
                CourierGUI.Instance.MainFoldersTree.refreshHotCount(new String[] { "DRAFT", "DRAFT_ALL" });
			    document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

			    return document.Id;
			}
		}
        /// <summary>
        /// Example: code 1234567890 (10 chars) with КПП 123456789 gives deptCode
        /// 1234567890_123456789. Taxcode 1234 then gives
        /// T1234567890_123456789_12341234_yy_00000000.doc before generateInternalFileName. Codes
        /// longer than 10 chars are used without КПП.
        /// </summary>
        protected string generateFileName(string taxcode)
        {

            string deptCode = engine.LocalOrganization.code;
            string kppStr = engine.LocalOrganization.getExtProperty("КПП");
            if (engine.LocalOrganization.code.Length <= 10)
                deptCode = deptCode + "_" + kppStr;
            string filename = "T" + deptCode + "_" + taxcode + taxcode + "_" +
                              DateTime.Now.ToString("yy") + "_00000000.doc";

            filename = ImportNalogDocPlugin.generateInternalFileName(filename, 8, ".doc", 500);
            return filename;
        }
		protected override void  init()
		{
			docType = "TEXT";
			checkRecipientEmailDomain = true;
		}

    }
}
