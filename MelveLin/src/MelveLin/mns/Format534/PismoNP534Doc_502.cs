/*
 * Builds the version 5.02 explanatory letter about open NP by extending PismoNP534Doc. Its only
 * change is the КодНО attribute, taken from TaxCode.
 */
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;
using System.Xml;

namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Класс для построения Пояснительного письма к информации об открытых НП
    /// </summary>
    public class PismoNP534Doc_502 : PismoNP534Doc
    {
        public PismoNP534Doc_502()
        {
            this.formatVersion = "5.02";
        }

        protected override void fillDocumentNode(XmlElement docNode)
        {
            // The inherited filling runs first, then КодНО is written on top of it.
            base.fillDocumentNode(docNode);
            XmlUtil.setAttrValue(docNode, "КодНО", TaxCode);
        }
    }
}
