/*
 * Builds the XML of a version 5.01 information-service request from the values on a
 * CreateInfoRequest5Form. FillIONDocument chooses the taxpayer, the sender and the signer, then
 * assembles Файл/Документ with the СвНП, СвОтпр, Подписант and ЗапрИнфУсл sections in that order.
 * The static helpers for taxpayer, name and address elements are public and are reused by derived
 * generators. The chosen taxpayer is also left in the static npAbn after each call.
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
    public class ION501Generator
    {
        /// <summary>
        /// Form code written into the КНД attribute of Документ.
        /// </summary>
        public const string knd = "1166101";
        /// <summary>
        /// Static and shared by every call, including those from derived generators. It holds the
        /// taxpayer of the most recently generated request.
        /// </summary>
        public static CourierAbonent npAbn = null;
        /// <summary>
        /// The taxpayer is the local organization unless the form's taxpayer list has an entry past
        /// index 0. In that case the selected item's value is parsed as an ABN_ID and loaded. The
        /// sender is always the local organization.
        /// </summary>
        public static XmlDocument FillIONDocument(CreateInfoRequest5Form form)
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
                // A signer is looked up in the Физлица reference only when the signer list is past
                // index 0. Otherwise the local organization signs.
                signer = CourierEngine.Instance.Reference.get((form.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
            }

            XmlNode fileNode = xml.CreateElement("Файл");
            XmlUtil.setAttrValue(fileNode, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // ИдФайл is the document file name without its extension, so "X_Y.xml" becomes "X_Y".
            XmlUtil.setAttrValue(fileNode, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(form.Document.filename));
            XmlUtil.setAttrValue(fileNode, "ВерсПрог", GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion);
            XmlUtil.setAttrValue(fileNode, "ВерсФорм", form.DocVersion);

            XmlNode docNode = xml.CreateElement("Документ");
            XmlUtil.setAttrValue(docNode, "КНД", knd);
            XmlUtil.setAttrValue(docNode, "ДатаДок", System.DateTime.Now.ToString("dd.MM.yyyy"));

            XmlNode npNode = xml.CreateElement("СвНП");
            // The taxpayer's КПП is passed empty when the 0000 mode box is checked or the code has
            // 12 characters. Otherwise it comes from the form's КПП box.
            npNode.AppendChild(SetNPNode(xml, npAbn, ((form.mode0000CheckBox.Checked || npAbn.code.Length == 12) ? "" : form.kppTextBox.Text), "НПЮЛ", "НПФЛ"));
            npNode.AppendChild(SetAddress(xml, npAbn, "АдрРФ"));

            XmlNode senderNode = xml.CreateElement("СвОтпр");

            senderNode.AppendChild(SetNPNode(xml, abn, abn.getExtProperty("КПП"), "СвОтпрЮЛ", "СвОтпрФЛ"));


            XmlNode SignerNode = xml.CreateElement("Подписант");
            bool isOwnWarrantNeeded = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signer);
            // ПрПодп is "2" when a separate taxpayer is selected or the local organization needs
            // its own warrant for this signer, and "1" otherwise.
            bool isByRepresentative = form.npComboBox.SelectedIndex > 0 || isOwnWarrantNeeded;
            XmlUtil.setAttrValue(SignerNode, "ПрПодп", isByRepresentative ? "2" : "1");
            if (signer != null)
                SignerNode.AppendChild(GetFIONode(xml, signer));
            else
            {
                // Without a chosen signer, the position and name come from the local
                // organization's extended properties.
                XmlUtil.setAttrValueIfNull(SignerNode, "Должн", abn.getExtProperty("ExtInfo/Должность").Trim());
                SignerNode.AppendChild(GetFIONode(xml, abn));
            }

            XmlNode requestNode = xml.CreateElement("ЗапрИнфУсл");
            XmlUtil.setAttrValue(requestNode, "ИФНС", targetTaxCode);
            XmlUtil.setAttrValue(requestNode, "КодЗапр", (form.requestType.SelectedItem as TextAndValueItem).value);
            // ФормОтв takes the displayed text of the response type as it is.
            XmlUtil.setAttrValue(requestNode, "ФормОтв", form.responseType.SelectedItem.ToString());

            XmlNode innerNode = null;

            // Request codes 1 to 4 each add their own child element. Any other code leaves
            // ЗапрИнфУсл without a child.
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
                    // For the reconciliation act, НаДату holds only day and month, and the year
                    // goes into its own Год attribute.
                    XmlUtil.setAttrValue(innerNode, "НаДату", form.startDate.Value.ToString("dd.MM"));
                    XmlUtil.setAttrValue(innerNode, "Год", form.startDate.Value.Year.ToString());
                    AddKbkOkatoNode(xml, innerNode, form.grid.Rows);
                    break;

            }

            if (innerNode != null)
                requestNode.AppendChild(innerNode);


            // Sections are appended in schema order: taxpayer, sender, signer, request.
            docNode.AppendChild(npNode);
            docNode.AppendChild(senderNode);
            docNode.AppendChild(SignerNode);
            docNode.AppendChild(requestNode);

            fileNode.AppendChild(docNode);
            xml.AppendChild(fileNode);




            return xml;
        }



        private static XmlNode GetKbkOkatoNode(XmlDocument xml, DataGridViewRowCollection rows)
        {
            if (rows.Count == 0) return null;
            XmlNode retVal = xml.CreateElement("СвНалог");
            foreach (DataGridViewRow row in rows)
            {
                XmlUtil.setAttrValue(retVal, "КБК", row.Cells[0].Value.ToString());
                XmlUtil.setAttrValue(retVal, "ОКАТО", row.Cells[2].Value.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Adds one СвНалог per grid row, with КБК from column 0 and ОКАТО from column 2. Column 1
        /// is not read, and an empty grid adds nothing.
        /// </summary>
        private static void AddKbkOkatoNode(XmlDocument xml, XmlNode node, DataGridViewRowCollection rows)
        {
            if (rows.Count == 0) return;
            foreach (DataGridViewRow row in rows)
            {
                XmlNode retVal = xml.CreateElement("СвНалог");
                XmlUtil.setAttrValue(retVal, "КБК", row.Cells[0].Value.ToString());
                XmlUtil.setAttrValue(retVal, "ОКАТО", row.Cells[2].Value.ToString());
                node.AppendChild(retVal);
            }
        }

        /// <summary>
        /// A 10-character code gives the legal-entity element named by ul, with name, ИННЮЛ and
        /// КПП. Any other length gives the fl element with ИННФЛ and a name child. The ul and fl
        /// names let the same routine build both the НПЮЛ/НПФЛ and the СвОтпрЮЛ/СвОтпрФЛ forms.
        /// </summary>
        public static XmlNode SetNPNode(XmlDocument xml, CourierAbonent abn, string kpp, string ul, string fl)
        {
            bool isUL = abn.code.Length == 10;

            XmlNode retVal;
            if (isUL)
            {
                retVal = xml.CreateElement(ul); //<НПЮЛ>
                XmlUtil.setAttrValue(retVal, "НаимОрг", abn.Name);
                XmlUtil.setAttrValue(retVal, "ИННЮЛ", abn.code);
                XmlUtil.setAttrValueIfNull(retVal, "КПП", kpp);
            }
            else
            {
                retVal = xml.CreateElement(fl);  //<НПФЛ>
                XmlUtil.setAttrValueIfNull(retVal, "ИННФЛ", abn.code);
                retVal.AppendChild(GetFIONode(xml, abn));
            }
            return retVal;
        }

        /// <summary>
        /// Builds the name element from the abonent's trimmed LastName1, FirstName1 and MiddleName1
        /// properties. The middle name uses the IfNull setter.
        /// </summary>
        public static XmlNode GetFIONode(XmlDocument xml, CourierAbonent abn, string tagName = "ФИО")
        {
            XmlNode retVal = xml.CreateElement(tagName);//<фио>
            XmlUtil.setAttrValue(retVal, "Фамилия", abn.getExtProperty("ExtInfo/LastName1").Trim());//Фамилия
            XmlUtil.setAttrValue(retVal, "Имя", abn.getExtProperty("ExtInfo/FirstName1").Trim());//Имя
            XmlUtil.setAttrValueIfNull(retVal, "Отчество", abn.getExtProperty("ExtInfo/MiddleName1").Trim());//Отчество

            return retVal;
        }

        /// <summary>
        /// Same element built from a reference entry: Value is the surname, Val2 the first name and
        /// Val3 the middle name.
        /// </summary>
        public static XmlNode GetFIONode(XmlDocument xml, CourierRefEntry entry, string tagName = "ФИО")
        {
            XmlNode retVal = xml.CreateElement(tagName);//<фио>
            XmlUtil.setAttrValue(retVal, "Фамилия", entry.Value.Trim());//Фамилия
            XmlUtil.setAttrValue(retVal, "Имя", entry.Val2.Trim());//Имя
            XmlUtil.setAttrValueIfNull(retVal, "Отчество", entry.Val3.Trim());//Отчество

            return retVal;
        }

        /// <summary>
        /// Index, region, house, building and apartment are always passed to the setters. District,
        /// city, locality and street are added only when non-empty, with their type property
        /// appended.
        /// </summary>
        public static XmlNode SetAddress(XmlDocument xml, CourierAbonent abn, string nodeName)
        {
            XmlNode retVal = xml.CreateElement(nodeName);// <адресРФ>

            XmlUtil.setAttrValueIfNull(retVal, "Индекс", abn.getExtProperty("ExtInfo/Address/Index").Trim()); //Индекс
            XmlUtil.setAttrValue(retVal, "КодРегион", abn.getExtProperty("ExtInfo/Address/RegionCode").Trim());//КодРегион
            string value = abn.getExtProperty("ExtInfo/Address/District").Trim();
            if (value != "")
                XmlUtil.setAttrValueIfNull(retVal, "Район", (value + " " + GetExpPropertyStr(abn, "ExtInfo/Address/DistrictType")).Trim());//Район
            // The stored city is a key into the Cities reference. If no entry is found or its
            // Value is empty, Город is left out.
            CourierRefEntry city = CourierEngine.Instance.Reference.get(abn.getExtProperty("ExtInfo/Address/City"), "Cities");
            if (city != null && city.Value != "")
                XmlUtil.setAttrValueIfNull(retVal, "Город", (city.Value + " " + GetExpPropertyStr(abn, "ExtInfo/Address/CityType")).Trim());//Город
            value = abn.getExtProperty("ExtInfo/Address/Locality").Trim();
            if (value != "")
                XmlUtil.setAttrValueIfNull(retVal, "НаселПункт", (value + " " + GetExpPropertyStr(abn, "ExtInfo/Address/LocalityType")).Trim());//НаселПункт
            value = abn.getExtProperty("ExtInfo/Address/Street").Trim();
            if (value != "")
                XmlUtil.setAttrValueIfNull(retVal, "Улица", (value + " " + GetExpPropertyStr(abn, "ExtInfo/Address/StreetType")).Trim());//Улица

           
            XmlUtil.setAttrValueIfNull(retVal, "Дом", abn.getExtProperty("ExtInfo/Address/House").Trim());//Дом
            XmlUtil.setAttrValueIfNull(retVal, "Корпус", abn.getExtProperty("ExtInfo/Address/Corp").Trim());//Корпус
            XmlUtil.setAttrValueIfNull(retVal, "Кварт", abn.getExtProperty("ExtInfo/Address/Apartment").Trim());//Квартира

            return retVal;
        }

        /// <summary>
        /// Returns the property with a leading space when it has a value, and otherwise returns it
        /// unchanged.
        /// </summary>
        private static string GetExpPropertyStr(CourierAbonent abn, string propName)
        {
            
            string retVal = "";
            retVal = abn.getExtProperty(propName);
            if (!String.IsNullOrEmpty(retVal))
                retVal = " " + retVal;

            return retVal;
        }
    }

}
