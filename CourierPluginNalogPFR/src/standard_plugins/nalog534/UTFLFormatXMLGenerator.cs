/*
 * Extends the UT generator for a taxpayer who may be an individual, marked by IsTaxpayerFL. The
 * signer node gets a ПрПодп code chosen from that flag and from whether the signer acts as a
 * representative. For an individual whose code is not ten characters long, a СвНП/НПФЛ node is
 * built from the abonent's extended properties instead of the base node.
 */
using System;
using MelveLin.util;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.VisualComponents;
using Courier.NET.settings;
using Courier.NET;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class UTFLFormatXMLGenerator : UTFormatXMLGenerator
    {
        public UTFLFormatXMLGenerator(CourierExtDocForm form, CourierDocument document)
            : base(form, document)
        {
        }

        public bool IsTaxpayerFL { get; set; }

        protected override XmlNode generateSignerNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent senderAbn,
            CourierRefEntry podpisAbnEntry)
        {
            XmlNode node = base.generateSignerNode(form, xml, senderAbn, podpisAbnEntry);
            // The signer counts as a representative when an item other than the first is selected
            // in npComboBox, or when the warrant check on the signer entry passes.
            bool isUserUP = ((form.npComboBox.SelectedIndex > 0) || FNSFormatXMLGenerator.isAddWarrantToMyDocs(podpisAbnEntry));

            // Individual with a representative gives 6, individual alone gives 5, otherwise 2 with
            // a representative or 1 without.
            string prPodp = IsTaxpayerFL ? (isUserUP ? "6" : "5") : (isUserUP ? "2" : "1");
            XmlUtil.setAttrValue(node, "ПрПодп", prPodp);
            return node;
        }

        protected override XmlNode generateNPNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent npAbn)
        {
            if (!IsTaxpayerFL)
                return base.generateNPNode(form, xml, npAbn);

            // A 10-character code goes to the base node, while for example a 12-character code
            // builds НПФЛ.
            if (npAbn.code.Length == 10)
                return base.generateNPNode(form, xml, npAbn);

            XmlNode npNode = xml.CreateElement("СвНП");
            XmlElement npflNode = XmlUtil.AppendNode(npNode, "НПФЛ", null);
            XmlUtil.setAttrValue(npflNode, "ИННФЛ", npAbn.code);
            XmlUtil.setAttrValue(npflNode, "Фамилия", npAbn.getExtProperty("ExtInfo/LastName1").Trim());
            XmlUtil.setAttrValue(npflNode, "Имя", npAbn.getExtProperty("ExtInfo/FirstName1").Trim());
            string middleName = npAbn.getExtProperty("ExtInfo/MiddleName1").Trim();
            // An empty or whitespace-only middle name produces a ПрОтч element with value 1
            // instead of Отчество.
            if (string.IsNullOrEmpty(middleName))
            {
                XmlUtil.AppendNode(npflNode, "ПрОтч", "1");
            }
            else
            {
                XmlUtil.AppendNode(npflNode, "Отчество", middleName);
            }

            if(isNPAddressNeeded)
                npNode.AppendChild(SetAddress(xml, npAbn, "АдрРФ"));
            return npNode;
            
        }
    }
}
