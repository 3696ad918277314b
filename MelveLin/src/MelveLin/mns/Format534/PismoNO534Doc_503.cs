/*
 * Builds the version 5.03 explanatory letter about open NO as XML by extending PismoNO534Doc.
 * fillDocumentNode adds the КодНО attribute from TaxCode, and appendSignerInfo writes a Подписант
 * element holding the local tax code and name.
 */
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;
using System.Xml;

namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Класс для построения Пояснительного письма к информации об открытых НО
    /// </summary>
    public class PismoNO534Doc_503 : PismoNO534Doc
    {
        public PismoNO534Doc_503()
        {
            this.formatVersion = "5.03";
        }

        protected override void fillDocumentNode(XmlElement docNode)
        {
            // The base content is filled first, so КодНО is set after the inherited attributes.
            base.fillDocumentNode(docNode);
            XmlUtil.setAttrValue(docNode, "КодНО", TaxCode);
        }

        /// <summary>
        /// Добавление в узел реквизитов создавшего письмо.
        /// </summary>
        protected override void appendSignerInfo(XmlElement docNode)
        {
            // The element must come from the owner document, because AppendChild rejects nodes
            // created by another XmlDocument.
            XmlDocument doc = docNode.OwnerDocument;
            XmlElement signerNode = doc.CreateElement("Подписант");
            XmlUtil.setAttrValue(signerNode, "КодНО", this.LocalTaxCode);
            XmlUtil.setAttrValue(signerNode, "НаимНО", this.LocalTaxAgencyName);
            docNode.AppendChild(signerNode);
        }
    }
}
