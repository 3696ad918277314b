/*
 * Taxpayer letter document in the 534 format. The constructor fixes the form code and the format
 * version. fillDocumentNode appends an information element with the tax office code, the subject,
 * the letter text and the list of attachment names to the document element.
 */
using System.Collections.Generic;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;

namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Письмо (обращение) налогоплательщика в налоговый орган (534-й формат): тема, текст и
    /// перечень приложенных файлов. Собирается проектом CourierPluginNalogPFR (наследует Document534Base).
    /// </summary>
    public class PismoNP534Doc : Document534Base
    {
        public string Subject;
        public string LetterText;
        public List<string> AttachmentNames = new List<string>();

        public PismoNP534Doc()
        {
            knd = "1166101";
            formatVersion = "5.01";
        }

        protected override void fillDocumentNode(XmlElement docNode)
        {
            XmlDocument doc = docNode.OwnerDocument;
            XmlElement infoNode = doc.CreateElement("ОбращИнф");
            // TaxCode is inherited from the base class.
            XmlUtil.setAttrValue(infoNode, "ИФНС", TaxCode);
            XmlUtil.setAttrValue(infoNode, "Тема", Subject);
            XmlElement textNode = doc.CreateElement("ТекстОбращ");
            // A null letter text still produces an empty text element.
            textNode.InnerText = LetterText ?? "";
            infoNode.AppendChild(textNode);
            XmlElement prilNode = doc.CreateElement("Прил");
            // The count comes from the same list that is written below, so it always matches the
            // number of name elements; an empty list gives "0" and no names.
            XmlUtil.setAttrValue(prilNode, "КолФайл", AttachmentNames.Count.ToString());
            foreach (string name in AttachmentNames)
            {
                XmlElement el = doc.CreateElement("НаимПрил");
                el.InnerText = name;
                prilNode.AppendChild(el);
            }
            infoNode.AppendChild(prilNode);
            docNode.AppendChild(infoNode);
        }
    }
}
