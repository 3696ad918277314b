/*
 * Builds the transport XML for an ФНС-format document from the creation form. The root Файл
 * carries the file id and the program and format versions. Its Документ child holds the form code
 * and today's date, then the taxpayer (СвНП) and signer (Подписант) nodes, then whatever
 * generateContent adds, which is nothing in the base class. The signer is either the entry picked
 * from the Физлица reference or, when none is picked, the local organization's director, whose
 * name is split into three parts. isUP decides the ПрПодп flag from the same choices.
 */
using System;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.Utils;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.util;

namespace Courier.NET.settings
{
    /// <summary>
    /// Файл документа ФНС (5.xx) по форме создания: Файл (ИдФайл, версии), Документ (КНД, дата),
    /// сведения о налогоплательщике и подписанте; содержание документа добавляют наследники.
    /// </summary>
    public class FNSFormatXMLGenerator : BasicFormatXMLGenerator
    {
        protected CourierExtDocForm bz;
        protected CourierDocument document;
        /// <summary>
        /// Добавлять ли адрес налогоплательщика в сведения о нем
        /// </summary>
        protected bool isNPAddressNeeded = false;

        public FNSFormatXMLGenerator(CourierExtDocForm form, CourierDocument document)
        {
            this.bz = form;
            // A null document falls back to the form's own document.
            this.document = document ?? form.Document;
        }

        public override XmlDocument generateXMLForTransport()
        {
            XmlDocument xml = new XmlDocument();
            // The declaration text names windows-1251; the actual bytes depend on how the
            // XmlDocument is later saved.
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "windows-1251", null));
            XmlElement fileNode = xml.CreateElement("Файл");
            // File name without extension; for example, "ABC.xml" gives "ABC".
            XmlUtil.setAttrValue(fileNode, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(document.filename));
            XmlUtil.setAttrValue(fileNode, "ВерсПрог", GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion);
            XmlUtil.setAttrValue(fileNode, "ВерсФорм", bz.DocVersion);
            xml.AppendChild(fileNode);

            // Child order is fixed: СвНП, then Подписант, then the content.
            XmlNode docNode = generateDocNode(xml);
            fileNode.AppendChild(docNode);
            docNode.AppendChild(generateNPNode(bz, xml, bz.payerAbn));
            docNode.AppendChild(generateSignerNode(bz, xml, CourierEngine.Instance.LocalOrganization, getSignerEntry(bz)));
            generateContent(xml, docNode);
            return xml;
        }

        protected virtual XmlNode generateDocNode(XmlDocument xml)
        {
            XmlNode node = xml.CreateElement("Документ");
            XmlUtil.setAttrValue(node, "КНД", bz.DocCode);
            // Date of generation in dd.MM.yyyy form, not a date taken from the document.
            XmlUtil.setAttrValue(node, "ДатаДок", DateTime.Now.ToString("dd.MM.yyyy"));
            return node;
        }

        /// <summary>
        /// Содержание документа (после сведений о НП и подписанте)
        /// </summary>
        protected virtual void generateContent(XmlDocument xml, XmlNode docNode)
        {
        }

        protected virtual XmlNode generateNPNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent npAbn)
        {
            XmlNode npNode = xml.CreateElement("СвНП");
            // A 10-character code is taken as an organization's ИНН, giving НПЮЛ with the name and
            // the КПП from the form. Any other length gives НПФЛ with the ФИО from the extended
            // properties.
            if (npAbn.code.Length == 10)
            {
                XmlNode ul = XmlUtil.AppendNode(npNode, "НПЮЛ", null);
                XmlUtil.setAttrValue(ul, "НаимОрг", npAbn.Name);
                XmlUtil.setAttrValue(ul, "ИННЮЛ", npAbn.code);
                XmlUtil.setAttrValue(ul, "КПП", form.kppTextBox.Text);
            }
            else
            {
                XmlNode fl = XmlUtil.AppendNode(npNode, "НПФЛ", null);
                XmlUtil.setAttrValue(fl, "ИННФЛ", npAbn.code);
                fl.AppendChild(getFIONode(xml, npAbn.getExtProperty("ExtInfo/LastName1"), npAbn.getExtProperty("ExtInfo/FirstName1"), npAbn.getExtProperty("ExtInfo/MiddleName1")));
            }
            // Address is added only when isNPAddressNeeded is set.
            if (isNPAddressNeeded)
                npNode.AppendChild(SetAddress(xml, npAbn, "АдрРФ"));
            return npNode;
        }

        /// <summary>
        /// Подписант: руководитель (ПрПодп=1) или представитель из справочника "Физлица" (ПрПодп=2)
        /// </summary>
        protected virtual XmlNode generateSignerNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent senderAbn, CourierRefEntry podpisAbnEntry)
        {
            XmlNode node = xml.CreateElement("Подписант");
            // ПрПодп is "2" when a representative signs and "1" otherwise.
            setPrPodpAttr(node, isUP(form, podpisAbnEntry), "1", "2");
            if (podpisAbnEntry != null)
                node.AppendChild(getFIONode(xml, podpisAbnEntry.Value, podpisAbnEntry.Val2, podpisAbnEntry.Val3));
            else
            {
                // Split on spaces into at most three parts, so extra words stay in the last part:
                // "A B C D" gives A, B and "C D". Missing parts become empty strings.
                string[] fio = (CourierAbonentNP.getDirectorFIO(senderAbn) ?? "").Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                node.AppendChild(getFIONode(xml, fio.Length > 0 ? fio[0] : "", fio.Length > 1 ? fio[1] : "", fio.Length > 2 ? fio[2] : ""));
            }
            return node;
        }

        protected static void setPrPodpAttr(XmlNode node, bool isUP, string valueSelf, string valueUP)
        {
            XmlUtil.setAttrValue(node, "ПрПодп", isUP ? valueUP : valueSelf);
        }

        /// <summary>
        /// Подписывает уполномоченный представитель: выбран НП-доверитель или подписант по доверенности
        /// </summary>
        public static bool isUP(CourierExtDocForm form, CourierRefEntry podpisAbnEntry)
        {
            // Index 0 of either combo means no choice, so only a later item makes the signer a
            // representative.
            return (form.npComboBox != null && form.npComboBox.SelectedIndex > 0) || isAddWarrantToMyDocs(podpisAbnEntry);
        }

        /// <summary>
        /// К своим документам доверенность нужна, если подписант - не руководитель (лицо из справочника)
        /// </summary>
        public static bool isAddWarrantToMyDocs(CourierRefEntry podpisAbnEntry)
        {
            // Any signer taken from the reference counts as a representative.
            return podpisAbnEntry != null;
        }

        protected static CourierRefEntry getSignerEntry(CourierExtDocForm form)
        {
            // A missing combo or index 0 means the director signs.
            if (form.signerComboBox == null || form.signerComboBox.SelectedIndex <= 0)
                return null;
            TextAndValueItem item = form.signerComboBox.SelectedItem as TextAndValueItem;
            // The item's value is the key into Физлица; the entry's Value, Val2 and Val3 become
            // last, first and middle name.
            return item == null ? null : CourierEngine.Instance.Reference.get(item.value, "Физлица");
        }

        protected static XmlNode getFIONode(XmlDocument xml, string last, string first, string middle)
        {
            XmlNode node = xml.CreateElement("ФИО");
            XmlUtil.setAttrValue(node, "Фамилия", (last ?? "").Trim());
            XmlUtil.setAttrValue(node, "Имя", (first ?? "").Trim());
            // Отчество is written only when non-blank; Фамилия and Имя are always written,
            // possibly empty.
            if (!String.IsNullOrEmpty((middle ?? "").Trim()))
                XmlUtil.setAttrValue(node, "Отчество", middle.Trim());
            return node;
        }

        /// <summary>
        /// Адрес абонента (доп. свойства ExtInfo/Address/*); необязательные части - только непустые
        /// </summary>
        protected static XmlNode SetAddress(XmlDocument xml, CourierAbonent abn, string nodeName)
        {
            XmlNode node = xml.CreateElement(nodeName);
            // Each row holds the XML attribute, the property suffix under ExtInfo/Address/, and an
            // optional type property appended after a space.
            string[,] parts = { { "Индекс", "Index", "" }, { "КодРегион", "RegionCode", "" }, { "Район", "District", "DistrictType" },
                { "Город", "City", "CityType" }, { "НаселПункт", "Locality", "LocalityType" }, { "Улица", "Street", "StreetType" },
                { "Дом", "House", "" }, { "Корпус", "Corp", "" }, { "Кварт", "Apartment", "" } };
            for (int i = 0; i < parts.GetLength(0); i++)
            {
                string v = (abn.getExtProperty("ExtInfo/Address/" + parts[i, 1]) ?? "").Trim();
                if (parts[i, 1] == "City" && v != "")
                {
                    // City is held as a key into the Cities reference; an unknown key gives an
                    // empty city, which is then left out.
                    CourierRefEntry city = CourierEngine.Instance.Reference.get(v, "Cities");
                    v = city == null ? "" : city.Value;
                }
                if (v != "" && parts[i, 2] != "")
                    v = (v + " " + abn.getExtProperty("ExtInfo/Address/" + parts[i, 2])).Trim();
                // Empty parts are skipped, except КодРегион, which is always written, even when
                // empty.
                if (v != "" || parts[i, 0] == "КодРегион")
                    XmlUtil.setAttrValue(node, parts[i, 0], v);
            }
            return node;
        }
    }
}
