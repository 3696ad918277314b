/*
 * Implements a user action that fetches one ЭЛН from the СФР web service and saves it as an
 * incoming document. isAvailableInCurrentMode shows the action only to users in the group chosen
 * for a primary ФСС/ЭЛН document. execute prefills a dialog from its parameter, takes the ЭЛН
 * number and SNILS, and asks for a доверенность. It then requests the data through FSSELNUtil and
 * rejects replies with invalid signatures or a status other than "1". On success it builds the
 * document headers, inserts the document, writes its files, history and signatures, and offers to
 * open the answer form.
 */
using System;
using System.Text;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System.Xml;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [Plugin]
    public class GetELNActionPlugin : IActionPluginExt
    {
        public bool isAvailableInCurrentMode()
        {
            // The document is only a probe for group selection and is never inserted here.
            CourierDocument doc = new CourierDocument();
            doc.setDocType("ФСС", "ЭЛН", FSSELNUtil.getDefaultELNVersionStr());
            CourierUserGroup destGroup = doc.selectGroupForPrimaryDocument(false,true);
            return CourierEngine.Instance.User.isUserInGroup(destGroup);
        }

		/// <summary>
		/// Returns false on cancel, invalid signatures, a status other than "1" or any exception,
		/// and true once the document is stored.
		/// </summary>
		public bool execute(GenericArmEngine engine, string parameter)
		{
            string snils = "";
            string elnNum = "";
            if (!string.IsNullOrEmpty(parameter))
            {
                // The parameter must split into exactly two tokens, number then SNILS: "123 456"
                // gives elnNum "123" and snils "456". A SNILS written with an inner space, such as
                // "1 123-456-789 01", yields three tokens, so both fields stay empty.
                string[] parameterArr = parameter.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if(2 == parameterArr.Length)
                {
                    elnNum = parameterArr[0];
                    snils = parameterArr[1];
                }
            }
            using (InputELNSNILSForm inpForm = new InputELNSNILSForm())
            {
                inpForm.SNILSEdit.setValue(snils);
                inpForm.ELNNumEdit.setValue(elnNum);
                if (inpForm.ShowDialog() != DialogResult.OK)
                    return false;
                // Dashes and spaces are stripped, so "123-456-789 01" becomes "12345678901"; the
                // ЭЛН number is used as typed.
                snils = inpForm.SNILSEdit.getValue().Replace("-", "").Replace(" ", "");
                elnNum = inpForm.ELNNumEdit.getValue();
            }
            CourierGUI armGUI = CourierGUI.Instance;
            CourierAbonent abon = (engine as CourierEngine).LocalOrganization;
            try
            {
                CourierAbonent mailServ = abon.getMailServer();
                // An empty GUID means no доверенность was chosen, and then no DoverGUID header is
                // written.
                string doverGUID = FSSEDODoverUtil.selectDoverGuid(CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
                FSSELNUtil elnUtil = FSSELNUtil.createFSSELNClient(abon,FSSELNUtil.getDefaultELNVersion());
                elnUtil.DoverGUID = doverGUID;
                FSSELNResponse resp = elnUtil.getELNPrivateData(elnNum, snils);
                // Signatures are checked before the status, so a reply without valid signatures is
                // rejected even when its status is "1".
                bool isSigValid = FSSSOAPDocPlugin.checkSOAPSignaturesStatic(resp.signatures);
                if (!isSigValid)
                {
                    armGUI.showErrorMessage("Ответ сервера СФР не содержит валидных ЭП.");
                    return false;
                }
                if (resp.Status != "1")
                {
                    armGUI.showErrorMessage("Получен ответ веб-сервиса СФР со статусом ошибки:\r\n" + resp.Message);
                    return false;
                }
                XmlDocument doc = resp.xmlDoc;
                CourierDocument elnDoc = new CourierDocument();
                // A missing EndDate shows as "..." in the description and as an empty END_DATE
                // header below.
                elnDoc.init("ФСС", "ЭЛН", FSSELNUtil.getDefaultELNVersionStr(), resp.Request_ID + ".xml",
                    "ЭЛН №" + resp.LNNumber + " СНИЛС "+resp.Snils + " " + resp.FIO + " с " + resp.StartDate.ToString("dd.MM.yyyy") + " по " + (resp.EndDate?.ToString("dd.MM.yyyy") ?? "..."),
                    mailServ.Id, abon.Id, "PROCESSED");
                elnDoc.isIncoming = true;
                elnDoc.extState = "UNREAD";
                elnDoc.transferDate = DateTime.Now;
                // Headers go into the node taken from the generated XML, and the reply's root
                // element is then copied under that node.
                XmlDocument inserted = elnDoc.generateXmlHeaders();
                XmlNode newroot = elnDoc.getDocumentXmlNode(inserted);
                elnDoc.addXmlDocHeader(newroot, "FIO", resp.FIO);
                elnDoc.addXmlDocHeader(newroot, "START_DATE", resp.StartDate.ToString("dd.MM.yyyy"));
                elnDoc.addXmlDocHeader(newroot, "END_DATE", resp.EndDate?.ToString("dd.MM.yyyy") ?? "");
                elnDoc.addXmlDocHeader(newroot, "SNILS", resp.Snils);
                elnDoc.addXmlDocHeader(newroot, "LN_CODE", resp.LNNumber);
                elnDoc.addXmlDocHeader(newroot, "LN_STATE", resp.LNState);
                if (!string.IsNullOrEmpty(doverGUID))
                {
                    // Добавляем в реквизиты дока информацию о доверенности
                    elnDoc.addXmlDocHeader(newroot, "DoverGUID", doverGUID);
                }
                // А используем другое имя вложения: OUTLNINS – по аналогии сообщений от СФР в адрес МО, в адрес которых направляются документы в рамках запроса, сформированного МО (OUTDOCINS_БП_*.zip)
                string attname = elnDoc.filename;
                // The filename is Request_ID + ".xml". If it starts with "GETLNINS_" in any case,
                // the text up to the first underscore is dropped, so "GETLNINS_abc.xml" becomes
                // "OUTLNINS_abc.xml"; any other name just gets the prefix.
                if(attname.ToUpper().StartsWith("GETLNINS_"))
                    attname =  elnDoc.filename.Substring(elnDoc.filename.IndexOf("_") + 1);
                string attachname = "OUTLNINS_" + attname;
                elnDoc.addXmlDocHeader(newroot, "MailAttachmentName", attachname);
                XmlUtil.CopyNode(doc.DocumentElement, newroot);
                // Insert comes before the content update and file writes, which key on elnDoc.Id.
                elnDoc.insert();
                elnDoc.updateDocContentXML(inserted);
                // Если была указана доверенность, цепляем ее к истории документа:
                FSSEDODoverUtil.addDocHistoryItemAboutDover(elnDoc, doverGUID);
                // Two files are kept: the parsed reply as indented UTF-8 XML under the document
                // filename, and the raw SOAP text under the attachment name.
                CourierEngine.Instance.Filestore.writeFile(elnDoc.Id, elnDoc.filename, XmlUtil.getXmlByteArray(doc, Encoding.UTF8, true, " "));
                CourierEngine.Instance.Filestore.writeFile(elnDoc.Id, attachname, Encoding.UTF8.GetBytes(resp.SoapXmlString));
                elnDoc.addDocHistoryItem("INFO", "MAIL", "Сообщение принято");

                resp.insertSignatures(elnDoc);
                armGUI.selectFolder("INCOMING_ANSWERS");
				if (armGUI.showConfirmDlgYesNo("Открыть ЭЛН для заполнения/редактирования данных страхователя?"))
				{
					elnDoc.getDocPlugin().performAction("CREATE_ANSWER");
				}
            }
			catch (Exception e)
			{
				armGUI.showErrorMessage("Ошибка получения ЭЛН с веб-сервиса СФР", e);
                return false;
			}

			return true;
		}

	}
}
