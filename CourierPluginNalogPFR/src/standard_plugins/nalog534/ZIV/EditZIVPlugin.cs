/*
 * Edits, views and re-encodes a NALOG534ZIV request document. After the base editor succeeds, edit
 * reads TaxCode from the document XML and points the document at the matching unblocked abonent.
 * It then rebuilds the file name and XML headers, saves the document, refreshes its 23-format copy
 * and replaces its warrant. getContentInWin1251 passes XML through unchanged and converts any
 * other content from code page 866 to 1251.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин редактирования запроса в информационный обмен ЗИВ
    /// </summary>
    [CourierDocPlugin]
    public class EditZIVPlugin : EditDocPlugin534Base
    {
        protected override void init()
        {
            base.init();

            // docType is the constant from ExchangeZIVPlugin, so editing and exchange work on one
            // document type.
            docType = ExchangeZIVPlugin.COURIER_DOCTYPE;
            AvailableRecipientType = "НО";
        }


        public override void view()
        {
            byte[] xml = document.getFile();
            if (MNSFileViewerUtil.viewFile(document.filename, xml, true, ""))
            {
            }
        }

        /// <summary>
        /// Редактирует запрос на выписку
        /// </summary>
        /// <returns></returns>
        public override bool edit()
        {
            bool ret = base.edit();
            if (ret)
            {
                // Runs only when base.edit returned true, and rereads the content after it so the
                // abonent lookup uses the saved TaxCode.
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(document.getDocContentXML());
                XmlNode docnode = document.getDocumentXmlNode(xml);
                String taxcode = docnode.SelectSingleNode("TaxCode").InnerText;

                // Only abonents with ABN_BLOCKED=0 match; no match throws before the receiver,
                // file name or content are touched.
                int? abnId = DBHelper.executeScalar<int?>
                    ("SELECT ABN_ID FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0", taxcode);
                if (!abnId.HasValue) throw new Exception("Не найден налоговый орган " + taxcode);
                // The receiver is set before generateFileName and generateXmlHeaders, so both work
                // from the document with its new receiver.
                document.receiverAbnId = abnId.Value;
                document.filename = CreateZIVPlugin.generateFileName(document);
                xml = document.generateXmlHeaders(docnode);
                // update() stores the document fields, and then the regenerated XML is written as
                // the content.
                document.update();
                document.updateDocContentXML(xml);

                CreateZIVPlugin.saveDocumentIn23Format(document);

                // Any existing warrant is deleted first, then addWarrantIfNeed decides from
                // docnode whether a new one is attached.
                WarrantUtils.deleteWarrant(document);
                CreateZIVPlugin.addWarrantIfNeed(document, docnode, false);
            }
            return ret;
        }


        public override byte[] getContentInWin1251(byte[] content)
        {
            // Bytes that XmlUtil.isXml accepts are returned as is; plain text is decoded as code
            // page 866 and re-encoded so each Cyrillic letter gets its 1251 byte.
            if (XmlUtil.isXml(content)) return content;
            return Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(content));
        }
    }
}
