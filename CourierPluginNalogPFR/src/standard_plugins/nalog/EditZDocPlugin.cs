/*
 * Edits ZIV documents by running the inherited editor. After a successful edit, it resolves the
 * receiver from the TaxCode element, regenerates the filename and headers, saves, and writes a
 * 23-format copy. Viewing reads the stored file and shows it in the MNS ZIV viewer.
 */
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.ZIV;
using System;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class EditZDocPlugin : CourierPluginNalogPFR.standard_plugins.nalog.EditNalogDocPlugin
{
    public override bool edit()
    {
        bool edited = base.edit();

        if (edited)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(document.getDocContentXML());
            XmlNode node = document.getDocumentXmlNode(xml);

            string taxcode = node.SelectSingleNode("TaxCode").InnerText;
            // Unlike the request editor, this lookup does not exclude deleted abonents. A missing
            // code throws before update() is called.
            int? abnId = DBHelper.executeScalar<int?>("SELECT ABN_ID FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0", taxcode);
            if (!abnId.HasValue) throw new Exception("Не найден налоговый орган " + taxcode);
            document.receiverAbnId = abnId.Value;

            document.filename = CreateZIVPlugin.generateFileName(document);
            xml = document.generateXmlHeaders(node);
            document.update();
            document.updateDocContentXML(xml);

            // The 23-format copy is produced only after the header content has been stored.
            CreateZIVPlugin.saveDocumentIn23Format(document);
        }

        return edited;
    }

    public override void view()
    {
        var fstore = CourierEngine.Instance.getFileStore();

        byte[] content = null;
        try
        {
            content = fstore.readFile(document.Id, document.filename, true);
        }
        catch (Exception ex)
        {
            // Read failures are shown to the user, and nothing is viewed.
            engine.getGUI().showErrorMessage("Ошибка открытия файла", ex);
            return;
        }

        MelveLin.mns.MNSFileViewerUtil.viewMNSZIVFile(document.filename, content);
    }

    protected override void init()
    {
        docType = "ZIV";
    }
}
}
