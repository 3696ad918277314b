/*
 * Builds the 5.02 request XML from the state of a CreateInfoRequest5Form. The root Файл holds one
 * Документ whose children are the payer, the sender, the signer and the request. Those children
 * are appended in that order at the end. As a side effect, FillIONDocument stores the chosen payer
 * in the static npAbn, which CreateInfoRequest502Form.generateXml reads right after the call. The
 * request code picks a child element. Codes 2 and 4 also add one СвНалог per grid row through
 * AddKbkOkatoNode.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION502Generator : ION501Generator
    {
        public static XmlDocument FillIONDocument(CreateInfoRequest5Form form)
        {
            string taxcode = form.getTargetTaxcode();
            XmlDocument xdoc = new XmlDocument();

            // Index 0 of npComboBox stands for the local organization. Any later item carries an
            // abonent id in its value, which is used to load that abonent as payer.
            npAbn = CourierEngine.Instance.LocalOrganization;
            if (form.npComboBox.SelectedIndex > 0)
            {
                int abonentId = int.Parse((form.npComboBox.SelectedItem as TextAndValueItem).value);
                npAbn = AGenericDBRecord.@get<CourierAbonent>("ABN_ID=@param1", new object[] { abonentId });
            }

            //данные об абоненте
            CourierAbonent abn = CourierEngine.Instance.LocalOrganization;

            // With no signer selected, the signer block falls back to the local organization's
            // position and name.
            CourierRefEntry signer = null;
            if (form.signerComboBox.SelectedIndex > 0)
                signer = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");

            //документ
            XmlNode rootNode = xdoc.CreateElement("Файл");
            XmlUtil.setAttrValue(rootNode, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // ИдФайл is the document's file name without its extension.
            XmlUtil.setAttrValue(rootNode, "ИдФайл", Path.GetFileNameWithoutExtension(form.Document.filename));
            XmlUtil.setAttrValue(rootNode, "ВерсПрог", GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion);
            XmlUtil.setAttrValue(rootNode, "ВерсФорм", form.DocVersion);

            XmlNode docNode = xdoc.CreateElement("Документ");
            XmlUtil.setAttrValue(docNode, "КНД", knd);
            XmlUtil.setAttrValue(docNode, "ДатаДок", DateTime.Now.ToString("dd.MM.yyyy"));
            XmlUtil.setAttrValue(docNode, "КодНО", taxcode);

            //Свои плательщику
            XmlNode npNode = xdoc.CreateElement("СвНП");
            // KPP is left empty when mode0000CheckBox is checked or the payer code has 12
            // characters. For example, a 10-character code with the box unchecked takes
            // kppTextBox.Text.
            npNode.AppendChild(SetNPNode(xdoc, npAbn, form.mode0000CheckBox.Checked || npAbn.code.Length == 12 ? "" : form.kppTextBox.Text, "НПЮЛ", "НПФЛ"));
            npNode.AppendChild(SetAddress(xdoc, npAbn, "АдрРФ"));

            XmlNode senderNode = xdoc.CreateElement("СвОтпр");
            // The sender is the local organization, with KPP taken from its extended properties
            // instead of the form.
            senderNode.AppendChild(SetNPNode(xdoc, abn, abn.getExtProperty("КПП"), "СвОтпрЮЛ", "СвОтпрФЛ"));

            XmlNode signerNode = xdoc.CreateElement("Подписант");
            // The property compare ignores case, so "True" and "TRUE" count as set.
            bool postMarker = CourierEngine.Instance.LocalOrganization.getExtProperty("ДоверНаСвоюНБО").ToLower() == "true";
            bool isPerformer = form.npComboBox.SelectedIndex > 0 ? true : postMarker;
            // ПрПодп is "2" when a payer other than the local organization is selected, or when
            // ДоверНаСвоюНБО is "true"; otherwise it is "1".
            XmlUtil.setAttrValue(signerNode, "ПрПодп", isPerformer ? "2" : "1");
            if (signer != null)
                signerNode.AppendChild(GetFIONode(xdoc, signer, "ФИО"));
            else
            {
                XmlUtil.setAttrValueIfNull(signerNode, "Должн", abn.getExtProperty("ExtInfo/Должность").Trim());
                signerNode.AppendChild(GetFIONode(xdoc, abn, "ФИО"));
            }

            //запрос
            XmlNode requestNode = xdoc.CreateElement("ЗапрИнфУсл");
            XmlUtil.setAttrValue(requestNode, "ИФНС", taxcode);
            XmlUtil.setAttrValue(requestNode, "КодЗапр", (form.requestType.SelectedItem as TextAndValueItem).value);
            
            // Each answer format label maps to a code: RTF 1, XML 2, XLS 3, PDF 4. PDF exists only
            // because init2 adds it. Any other label leaves ФормОтв empty.
            string requestResultType = "";
            if (form.responseType.SelectedItem.ToString() == "RTF")
                requestResultType = "1";
            if (form.responseType.SelectedItem.ToString() == "XML")
                requestResultType = "2";
            if (form.responseType.SelectedItem.ToString() == "XLS")
                requestResultType = "3";
            if (form.responseType.SelectedItem.ToString() == "PDF")
                requestResultType = "4";
            XmlUtil.setAttrValue(requestNode, "ФормОтв", requestResultType);
            
            XmlNode requestTypeNode = null;
            // A request code outside 1–5 leaves requestTypeNode null, so ЗапрИнфУсл is written
            // with only its attributes.
            switch ((form.requestType.SelectedItem as TextAndValueItem).value)
            {
                case "1": //Сведения о расчетах с бюджетом
                    requestTypeNode = xdoc.CreateElement("СпрРасБюд");
                    XmlUtil.setAttrValue(requestTypeNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    break;
                case "2":
                    requestTypeNode = xdoc.CreateElement("ВыпОперРас");
                    XmlUtil.setAttrValue(requestTypeNode, "УслФорВып", (form.requestParam2.SelectedItem as TextAndValueItem).value);
                    // Code 2 takes the year from the year field, while code 4 below derives Год
                    // from startDate.
                    XmlUtil.setAttrValue(requestTypeNode, "Год", form.year.Text);
                    AddKbkOkatoNode(xdoc, requestTypeNode, form.grid.Rows);
                    break;
                case "3":
                    requestTypeNode = xdoc.CreateElement("ПеречНалДекл");
                    XmlUtil.setAttrValue(requestTypeNode, "ДатаНач", form.startDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(requestTypeNode, "ДатаКон", form.endDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(requestTypeNode, "УслВыбОтч", (form.requestParam3.SelectedItem as TextAndValueItem).value);
                    break;
                case "4": //Акт совместной сверки
                    requestTypeNode = xdoc.CreateElement("АктСвер");
                    XmlUtil.setAttrValue(requestTypeNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    XmlUtil.setAttrValue(requestTypeNode, "Год", form.startDate.Value.Year.ToString());
                    AddKbkOkatoNode(xdoc, requestTypeNode, form.grid.Rows);
                    break;
                case "5" : //Запрос на справку об исполнении обязательств
                    requestTypeNode = xdoc.CreateElement("СпрИспОбяз");
                    XmlUtil.setAttrValue(requestTypeNode, "НаДату", form.startDate.Value.ToString("dd.MM.yyyy"));
                    break;
            }
            if (requestTypeNode != null)
                requestNode.AppendChild(requestTypeNode);

            //связываем элементы
            docNode.AppendChild(npNode);
            docNode.AppendChild(senderNode);
            docNode.AppendChild(signerNode);
            docNode.AppendChild(requestNode);

            rootNode.AppendChild(docNode);
            xdoc.AppendChild(rootNode);

            return xdoc;
        }

        /// <summary>
        /// Writes one СвНалог per grid row. Cells 0–3 supply КБК, Налог, ОКАТО and ОКТМО. An empty
        /// grid adds nothing.
        /// </summary>
        private static void AddKbkOkatoNode(XmlDocument xml, XmlNode node, DataGridViewRowCollection rows)
        {
            if (rows.Count == 0)
                return;

            foreach (DataGridViewRow row in rows)
            {
                XmlNode svNalogNode = xml.CreateElement("СвНалог");
                XmlUtil.setAttrValue(svNalogNode, "КБК", row.Cells[0].Value.ToString());
                XmlUtil.setAttrValueIfNull(svNalogNode, "Налог", row.Cells[1].Value.ToString());
                // A blank or whitespace OKATO omits the ОКАТО element. Rows added with
                // addOKTMOcouple have a blank OKATO, so they carry only ОКТМО.
                if (!string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString()))
                {
                    XmlElement okatoNode = xml.CreateElement("ОКАТО");
                    okatoNode.InnerText = row.Cells[2].Value.ToString();
                    svNalogNode.AppendChild(okatoNode);
                }
                if (!string.IsNullOrWhiteSpace(row.Cells[3].Value.ToString()))
                {
                    XmlElement oktmoNode = xml.CreateElement("ОКТМО");
                    oktmoNode.InnerText = row.Cells[3].Value.ToString();
                    svNalogNode.AppendChild(oktmoNode);
                }
                node.AppendChild(svNalogNode);
            }
        }
    }
}
