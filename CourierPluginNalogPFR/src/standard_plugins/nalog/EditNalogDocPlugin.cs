/*
 * Base editor for tax-service documents that renders XML files and attachments through the MNS
 * viewer rather than the default one. Viewing and HTML generation share one path: read the raw
 * bytes, append signature info when IsAddingSignaturesToViewNeeded is set, then call the MNS
 * utilities. A false result tells the caller no HTML was produced. Subclasses can also ask about
 * signature stamps under HTML and add an end-recipient node to a preview.
 */
using System;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Xml;
using System.Resources;
using Courier.NET;
using Courier.NET.GUI;
using MelveLin.GUI;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
public class EditNalogDocPlugin : DefaultEditDocPlugin
{
    public override void viewAttachment(CourierAttachment attachment, string parameter)
    {
        string filename = attachment.FileName.ToUpper();
        // The name is upper-cased first, so no_a.xml and ON_B.XML both match. Other attachments
        // fall back to the default viewer.
        if ((filename.StartsWith("NO_") || filename.StartsWith("ON_")) && filename.EndsWith(".XML"))
        {
            byte[] content = getAttContentWithExtraInfo(attachment);
            MelveLin.mns.MNSFileViewerUtil.viewXMLMNSFile(attachment.FileName, content);
        }
        else
            base.viewAttachment(attachment, parameter);
    }

    protected virtual string askAndAppendSignDataToHtml()
    {
        // When signature info can be written into the XML itself, no HTML stamps are added, and
        // the user is not asked.
        if (isAddingSignaturesInfoToXmlAvailable()) return "";
        string rv = "";

		if (document.getSignatures().Count > 0 && document.filename.ToLower().EndsWith(".xml"))
		{
            // спросим, нужно ли выводить Данные об ЭП из связанного оригинального документа
            if (CourierGUI.Instance.showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
            {
                // пробуем по связи найти оригинальный документ (с отправленным квитом)
                var originalDoc = AGenericDBRecord.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME LIKE @param2 AND DOC_STATE='PROCESSED'", document.relatedOriginalDocId, CourierEngine.Instance.dbAdapter.getDBType() == "MSSQL" ? "KV[_]%" : "KV%");
                // The query above looks for a PROCESSED document linked through
                // DOC_ORIG_REL_DOC_ID whose filename starts with KV_. On MSSQL the [_] escapes the
                // LIKE wildcard; elsewhere plain KV% is used.
                rv = Utils.SignatureDataHtmlGenerator.generateHtmlForSignatureData(document, "SignDataTemplate.htm", originalDoc);
            }
		}

        return rv;
    }

    /// <summary>
    /// Returns the attachment bytes, with that attachment's own signatures added when the view
    /// setting asks for them.
    /// </summary>
    protected byte[] getAttContentWithExtraInfo(CourierAttachment attachment)
    {
        byte[] attContent = attachment.getFile();
        if (this.IsAddingSignaturesToViewNeeded)
        {
            attContent = addSignaturesInfo(attContent, attachment.getSignatures());
        }
        return attContent;
    }

    public override bool generateHtmlIfPossible(string outHtmlFileName)
    {
        // Only .XML documents are rendered. Anything else returns false at once.
        if (!document.filename.ToUpper().EndsWith(".XML")) return false;

		var fstore = CourierEngine.Instance.getFileStore();
		byte[] content = null;
		try
		{
			content = fstore.readFile(document.Id, document.filename);
			// A null read and an exception are both logged and reported as false rather than
			// thrown to the caller.
			if (content == null)
            {
                RennefenLogger.error("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
                return false;
            }

		}
		catch (Exception ex)
		{
			RennefenLogger.error("Ошибка генерации печатной формы файла " + document.filename, ex);
			return false;
		}

        if (this.IsAddingSignaturesToViewNeeded)
        {
            content = addSignaturesInfo(content, this.document.getSignatures(true, false));
        }
        return MelveLin.mns.MNSFileViewerUtil.generateHtmlFromXmlIfPossible(document.filename, content, outHtmlFileName);
    }

    public override bool generateHtmlForAttachmentIfPossible(CourierAttachment att, string outHtmlFileName)
	{
		if (!att.FileName.ToUpper().EndsWith(".XML")) return false;

		var fstore = CourierEngine.Instance.getFileStore();
		byte[] content = null;
		try
		{
			// Attachments are read from the document's store by the attachment Id, not by
			// filename.
			content = fstore.readFile(document.Id, att.Id);
			if (content == null)
            {
                RennefenLogger.error("Не удалось прочесть вложение " + att.FileName + " из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
                return false;
            }

		}
		catch (Exception ex)
		{
			RennefenLogger.error("Ошибка генерации печатной формы вложения " + att.FileName, ex);
			return false;
		}

        if (this.IsAddingSignaturesToViewNeeded)
        {
            content = addSignaturesInfo(content, att.getSignatures());
        }
        return MelveLin.mns.MNSFileViewerUtil.generateHtmlFromXmlIfPossible(att.FileName, content, outHtmlFileName);
    }

    protected void addIdPolInfoToPreview(XmlNode node)
    {
        // A КонечныйПолучатель node is added only when ИдПол is four characters long and differs
        // from the contragent's code. For example, ИдПол 7701 on a document to 7700 adds the node.
        string IdPol = document.getHeader("ИдПол");
        if (IdPol.Length == 4 && IdPol != document.getContragent().code)
        {
            // The name comes from the AGENCIES reference. If it is missing, a placeholder
            // containing the code is used instead.
            string agencyName = CourierEngine.Instance.Reference.getColValueByCode("AGENCIES", IdPol, "Наименование");
            if (string.IsNullOrEmpty(agencyName))
            {
                agencyName = "Налоговая инспекция " + IdPol + " (не найдена в справочнике)";
            }

            XmlElement addNode = node.AppendNode("КонечныйПолучатель");
            addNode.setAttrValue("Код", IdPol);
            addNode.setAttrValue("Наименование", agencyName);
        }
    }
}

}
