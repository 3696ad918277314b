/*
 * Edits taxpayer letters of type NALOG534NPLETTER, with format checking off. Attachments are
 * limited in count and checked as files. After each add or delete, the letter's own XML file is
 * rewritten so its Прил block lists the current attachments. Cloning for other tax offices is
 * enabled, and each clone's XML gets the new tax office code.
 */
using System.Xml;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.Utils;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    [CourierDocPlugin]
    public class NpLetterDocPlugin534 : BasicFNSDocPlugin
    {
        // можно добавлять еще файлы
        protected override bool isAttachAvailable()
        {
            // Counts attachments of every type, so one more may be added at 98 but none at 99.
            return document.getAttachments().Count < 99;
        }

        protected override void init()
        {
            base.init();
            docType = "NALOG534NPLETTER";
	        isFormatCheckApplicable = false;
            isCloneForMRIEnabled = true;
        }

        protected override string getAttacmentDocType(string file)
        {
            return "приложение";
        }

        protected override bool isFileAttacheable(string file)
        {
            // Image files must pass the image check before the letter form's own file rule is
            // applied.
            if (!ImageChecker.checkAttachIfImage(file))
                return false;
            return LetterForm.isFileAttachable(file);
        }

        public override void afterAddAttachment(CourierAttachment attachement)
        {
            updateDocFileAttachements(attachement);
        }

	    public override void afterDeleteAttachment(CourierAttachment attachement)
	    {
		    updateDocFileAttachements(attachement);
	    }

        protected override void fixContentForTaxCodeInternal(CourierDocument clone, XmlDocument xml, string taxcode)
        {
            // Sets the ИФНС attribute of the first ОбращИнф element in the clone's XML to the
            // given tax office code.
            XmlUtil.setAttrValue(xml.GetElementsByTagName("ОбращИнф")[0], "ИФНС", taxcode);
        }

	    /// <summary>
	    /// RemoveAll clears both the children and the attributes of the first Прил element, so
	    /// КолФайл is written anew. It gets the APPINDX attachment count, or 0 when there are no
	    /// attachments, followed by one НаимПрил per приложение attachment. The file is then
	    /// rewritten in the store and the document record updated.
	    /// </summary>
	    private void updateDocFileAttachements(CourierAttachment attachement)
	    {
		    string fileName = attachement.FileName;
		    XmlDocument xmlAnsw = new XmlDocument();
			// берем xml из файла, в которой соавниваем изображения в приложении с тем, что показываем
		    xmlAnsw.Load(new System.IO.MemoryStream(document.getFile()));
		    XmlNode prilNode = xmlAnsw.GetElementsByTagName("Прил")[0];
		    prilNode.RemoveAll();
			XmlUtil.setAttrValue(prilNode, "КолФайл", document.hasAttachments ? document.getAttachments(CourierAttachment.ATTACHMENT_TYPE_APPINDX).Count.ToString():"0");
			foreach (CourierAttachment att in document.getAttachments("приложение"))
			{
				XmlNode el = xmlAnsw.CreateElement("НаимПрил");
				el.InnerText = att.FileName;
				prilNode.AppendChild(el);
		    }
		    ICourierFilestore filestore = CourierEngine.Instance.getFileStore();
		    // Written back in windows-1251, the code page the letter's XML declares (the system default on Windows).
		    filestore.writeFile(document.Id, document.filename, System.Text.Encoding.GetEncoding(1251).GetBytes(xmlAnsw.OuterXml));
		    document.update();
	    }
    }
}
