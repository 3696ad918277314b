/*
 * Generates XML for a signed document on top of `UTFormatXMLGenerator`, changing two nodes the
 * base builds. The signer node gets ПрПодп from the taxpayer-code length and combo choice, plus
 * phone, personal INN, email and signer document details. The taxpayer node gains ОГРНИП when it
 * has an НПФЛ child. `Email` must be set before generation.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using Courier.NET.engine;
using MelveLin.GUI;
using System.Data.SqlClient;
using com.rennefen.mns.formatchecker.intf;
using Courier.NET.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class Gen1111052 : UTFormatXMLGenerator
    {
        public Gen1111052(CourierExtDocForm form, CourierDocument document):base(form, document)
        {
        }

        /// <summary>
        /// Read through `.Length` during signer generation, so it needs a non-null value first.
        /// </summary>
        public string Email { get; set; }


        protected override XmlNode generateSignerNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent senderAbn, CourierRefEntry podpisAbnEntry)
        {
            XmlNode sgprvNode = base.generateSignerNode(form, xml, senderAbn, podpisAbnEntry);

            // Keeps the base ПрПодп before it is overwritten; the ИННФЛ check below uses this
            // original value.
            String prPodp = sgprvNode.Attributes["ПрПодп"].Value.Trim();

            String PrPodp;
            // A 12-character code gives "1" or "2", and any other length gives "3" or "4"; the
            // first value is used when combo index 0 is selected.
            if (senderAbn.code.Length == 12) {
                PrPodp = (form.npComboBox.SelectedIndex == 0) ? "1" : "2";
            }
            else {
                PrPodp = (form.npComboBox.SelectedIndex == 0) ? "3" : "4";
            }
            XmlUtil.setAttrValue(sgprvNode, "ПрПодп", PrPodp);
            AbnExtData abnData = null;
            // Contact data comes from the signer's reference entry when one is given, otherwise
            // from the sender.
            if (podpisAbnEntry == null)
                abnData = new AbnExtData(senderAbn);
            else
                abnData = new AbnExtData(podpisAbnEntry);
            if (abnData.Phone.Length > 0)
                sgprvNode.Attributes.Append(getAttr(xml, "Тлф", abnData.Phone));
            // ИННФЛ is added only when the base ПрПодп was not "1" and an INN is known.
            if (!prPodp.Equals("1") && abnData.InnFl.Length > 0)
                XmlUtil.setAttrValue(sgprvNode, "ИННФЛ", abnData.InnFl);
            if(Email.Length > 0)
                XmlUtil.setAttrValue(sgprvNode, "E-mail", Email);
            addNaimSignerDocNode(form, sgprvNode, abnData, podpisAbnEntry);
            
            return sgprvNode;
        }


        protected override XmlNode generateNPNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent npAbn)
        {
            XmlNode npNode = base.generateNPNode(form, xml, npAbn);
            XmlNode npflNode = npNode.SelectSingleNode("НПФЛ");
            // Without an НПФЛ child the base node is returned unchanged, so ОГРНИП is added only
            // for that case.
            if (npflNode == null)
                return npNode;
            npflNode.Attributes.Append(getAttr(xml, "ОГРНИП",npAbn.getExtProperty("ExtInfo/OGRN").Trim()));
            return npNode;
        }

        /// <summary>
        /// Creates an attribute owned by `xml`; the caller must append it to a node itself.
        /// </summary>
        public static XmlAttribute getAttr(XmlDocument xml, string name, string value)
        {
            XmlAttribute attr = xml.CreateAttribute(name);
            attr.Value = value;
            return attr;
        }
    }
}
