/*
 * Builds the XML of a version 5.03 information-service request. It repeats the 5.01 layout with
 * these changes: it can drop the taxpayer's КПП, it writes the response format as a digit, it adds
 * request code 5, it writes a full reconciliation date, and it uses a richer tax row builder. The
 * taxpayer, address and name helpers and the npAbn field are inherited from ION501Generator.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION503Generator : ION501Generator
    {
        /// <summary>
        /// Declared new static, so the version that runs depends on the class named at the call
        /// site, not on any instance.
        /// </summary>
        public static new XmlDocument FillIONDocument(CreateInfoRequest5Form form)
        {
            string targetTaxCode = form.getTargetTaxcode();
            XmlDocument xml = new XmlDocument();
            npAbn = CourierEngine.Instance.LocalOrganization;//Генерируется почти всегда от имени юрлица
            if (form.npComboBox.SelectedIndex > 0)//тут уже либо для ЮЛ, либо для ФЛ
            {
                int npAbnId = int.Parse((form.npComboBox.SelectedItem as TextAndValueItem).value);
                npAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", new object[] { npAbnId });
            }

            CourierAbonent abn = CourierEngine.Instance.LocalOrganization;//отправитель. Тут юрлицо
            CourierRefEntry signer = null;
            if (form.signerComboBox.SelectedIndex > 0)//тут любое лицо
            {
                signer = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
            }

            XmlNode fileNode = xml.CreateElement("Файл");
            XmlUtil.setAttrValue(fileNode, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            XmlUtil.setAttrValue(fileNode, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(form.Document.filename));
            XmlUtil.setAttrValue(fileNode, "ВерсПрог", GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion);
            XmlUtil.setAttrValue(fileNode, "ВерсФорм", form.DocVersion);

            XmlNode docNode = xml.CreateElement("Документ");
            XmlUtil.setAttrValue(docNode, "КНД", knd);
            XmlUtil.setAttrValue(docNode, "ДатаДок", System.DateTime.Now.ToString("dd.MM.yyyy"));

            XmlNode npNode = xml.CreateElement("СвНП");
            
            XmlNode npNodeElem = SetNPNode(xml, npAbn, ((form.mode0000CheckBox.Checked || npAbn.code.Length == 12) ? "" : form.kppTextBox.Text), "НПЮЛ", "НПФЛ");
            npNode.AppendChild(npNodeElem);
            npNode.AppendChild(SetAddress(xml, npAbn, "АдрРФ"));

            // In request mode index 4 with authority code 0000, КПП is removed from the taxpayer
            // element after it has been built.
            if (form.requestType.SelectedIndex == 4 && form.taxAgency.textBox.Text == "0000")
            {
                npNodeElem.Attributes.RemoveNamedItem("КПП");
            }
            
            XmlNode senderNode = xml.CreateElement("СвОтпр");
            senderNode.AppendChild(SetNPNode(xml, abn, abn.getExtProperty("КПП"), "СвОтпрЮЛ", "СвОтпрФЛ"));
            
            /*1.	Признак: подписание уполномоченным лицом:
                  «1» – нет,
                  «2» – да.*/
            XmlNode SignerNode = xml.CreateElement("Подписант");
            bool isOwnWarrantNeeded = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signer);
            bool isByRepresentative = form.npComboBox.SelectedIndex > 0 || isOwnWarrantNeeded;
            XmlUtil.setAttrValue(SignerNode, "ПрПодп", isByRepresentative ? "2" : "1");
            if (signer != null)
                SignerNode.AppendChild(GetFIONode(xml, signer));
            else
            {
                XmlUtil.setAttrValueIfNull(SignerNode, "Должн", abn.getExtProperty("ExtInfo/Должность").Trim());
                SignerNode.AppendChild(GetFIONode(xml, abn));
            }

            XmlNode requestNode = xml.CreateElement("ЗапрИнфУсл");
            XmlUtil.setAttrValue(requestNode, "ИФНС", targetTaxCode);
            XmlUtil.setAttrValue(requestNode, "КодЗапр", (form.requestType.SelectedItem as TextAndValueItem).value);
            // RTF, XML, XLS and PDF become 1, 2, 3 and 4. Any other choice leaves ФормОтв empty.
            string repformat = "";
            if (form.responseType.SelectedItem.ToString() == "RTF") repformat = "1";
            if (form.responseType.SelectedItem.ToString() == "XML") repformat = "2";
            if (form.responseType.SelectedItem.ToString() == "XLS") repformat = "3";
            if (form.responseType.SelectedItem.ToString() == "PDF") repformat = "4";
            XmlUtil.setAttrValue(requestNode, "ФормОтв", repformat);

            XmlNode innerNode = null;

            switch ((form.requestType.SelectedItem as TextAndValueItem).value)
            {
                case "1":
                    innerNode = xml.CreateElement("СпрРасБюд");
                    XmlUtil.setAttrValue(innerNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    break;

                case "2":
                    innerNode = xml.CreateElement("ВыпОперРас");
                    XmlUtil.setAttrValue(innerNode, "УслФорВып", (form.requestParam2.SelectedItem as TextAndValueItem).value);
                    XmlUtil.setAttrValue(innerNode, "Год", form.year.Text);
                    // This call binds to this class's private AddKbkOkatoNode, which hides the
                    // base one, so the rows get Налог, ОКАТО and ОКТМО.
                    AddKbkOkatoNode(xml, innerNode, form.grid.Rows);
                    break;

                case "3":
                    innerNode = xml.CreateElement("ПеречНалДекл");
                    XmlUtil.setAttrValue(innerNode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(innerNode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(innerNode, "УслВыбОтч", (form.requestParam3.SelectedItem as TextAndValueItem).value);
                    break;

                case "4":
                    innerNode = xml.CreateElement("АктСвер");
                    // Unlike 5.01, the reconciliation date here includes the year, and Год repeats
                    // it.
                    XmlUtil.setAttrValue(innerNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(innerNode, "Год", form.startDate.Value.Year.ToString());
                    AddKbkOkatoNode(xml, innerNode, form.grid.Rows);
                    break;

                // Request code 5 exists only in this generator and carries only a date.
                case "5":
                    innerNode = xml.CreateElement("СпрИспОбяз");
                    XmlUtil.setAttrValue(innerNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    break;

            }

            if (innerNode != null)
                requestNode.AppendChild(innerNode);


            docNode.AppendChild(npNode);
            docNode.AppendChild(senderNode);
            docNode.AppendChild(SignerNode);
            docNode.AppendChild(requestNode);

            fileNode.AppendChild(docNode);
            xml.AppendChild(fileNode);

            return xml;
        }


        /// <summary>
        /// Each grid row becomes a СвНалог with КБК from column 0 and Налог from column 1. ОКАТО
        /// (column 2) and ОКТМО (column 3) are added as child elements only when they are not
        /// blank.
        /// </summary>
        private static void AddKbkOkatoNode(XmlDocument xml, XmlNode node, DataGridViewRowCollection rows)
        {
            if (rows.Count == 0) return;
            foreach (DataGridViewRow row in rows)
            {
                XmlNode retVal = xml.CreateElement("СвНалог");
                XmlUtil.setAttrValue(retVal, "КБК", row.Cells[0].Value.ToString());
                XmlUtil.setAttrValueIfNull(retVal, "Налог", row.Cells[1].Value.ToString());
                if (!String.IsNullOrWhiteSpace(row.Cells[2].Value.ToString()))
                {
                    XmlElement okatonode = xml.CreateElement("ОКАТО");
                    okatonode.InnerText = row.Cells[2].Value.ToString();
                    retVal.AppendChild(okatonode);
                }
                if (!String.IsNullOrWhiteSpace(row.Cells[3].Value.ToString()))
                { 
                    XmlElement oktmonode = xml.CreateElement("ОКТМО");
                    oktmonode.InnerText = row.Cells[3].Value.ToString();
                    retVal.AppendChild(oktmonode);
                }
                node.AppendChild(retVal);
            }
        }

               
        
    }

}
