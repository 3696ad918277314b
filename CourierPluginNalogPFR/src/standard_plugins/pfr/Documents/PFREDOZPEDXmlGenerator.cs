/*
 * Builds the XML for the application to join pension-fund electronic document exchange from the
 * fields of a ZPED edit form. The base class's generateXMLForTransport hands generateXmlInternal
 * an empty XmlDocument. The root ЭДПФР gets the shared АФ5 and УТ2 prefixes and then the ЭДО
 * prefix through the addExtraNamespaces override. Under the root, ЗПЭД holds the policyholder, the
 * operator and an optional representative, and a service-information block follows at root level.
 */
using Courier.NET.DB;
using MelveLin.GUI;
using MelveLin.util;
using System;
using System.Xml;
using Courier.NET.Utils;
using Courier.NET.standard_plugins.pfr.sved;
using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.pfr.Documents
{
    public class PFREDOZPEDXmlGenerator : PfrDocXmlGeneratorBase
    {
        private const string ZPED_NS = "http://пф.рф/ЗПЭД/2020-02-11";

        /// <summary>
        /// Declared on the root by addExtraNamespaces, after the АФ5 and УТ2 prefixes from the
        /// base.
        /// </summary>
        private const string EDO_NS = "http://пф.рф/ВС/ЭДО/типы/2019-09-27";
        private const string EDO_PREFIX = "ЭДО";
        public PFREDOZPEDXmlGenerator(CourierDocumentBaseForm form) : base(form)
        {
            this.form = form;
        }

        /// <summary>
        /// Expects a PfrZPEDDocForm; with any other form the cast gives null and the first field
        /// access throws.
        /// </summary>
        protected override void generateXmlInternal(XmlDocument xml)
        {
            PfrZPEDDocForm form = this.form as PfrZPEDDocForm;

            // The root goes straight onto the empty document, so each XmlDocument can take only
            // one run of this method, because a second root element would be rejected.
            XmlElement root = XmlUtil.AppendNodeWithNamespace(xml, "ЭДПФР", ZPED_NS);
            // Declares the prefixes on the root before any prefixed child is appended under it.
            addPFRNamespaces(root);

            // Holds the policyholder, operator and representative blocks; the service information
            // is a sibling of this node, not a child.
            XmlElement zpedNode = XmlUtil.AppendNode(root, "ЗПЭД");

            XmlElement strahNode = XmlUtil.AppendNode(zpedNode, "Страхователь");
            // A 12-digit INN is treated as an individual entrepreneur (ИП); any other length is
            // written as a legal entity (ЮЛ) with names and KPP.
            if (form.AbnINNLabel.Text.Length == 12)
            {
                XmlElement ipNode = XmlUtil.AppendNode(strahNode, "ИП");
                // Uses the same namespace that the base binds to УТ2, but passes it explicitly
                // instead of through the prefix.
                XmlUtil.AppendNodeWithNamespace(ipNode, "РегНомер", "http://пф.рф/УТ/2017-08-21", form.AbnRegNumLabel.Text);

                // The entrepreneur's name comes from the manager (Рук) fields; surname and first
                // name are written even when blank.
                XmlElement fioNode = XmlUtil.AppendNode(ipNode, "УТ2:ФИО");
                XmlUtil.AppendNode(fioNode, "УТ2:Фамилия", form.RukSurnameEdit.Text);
                XmlUtil.AppendNode(fioNode, "УТ2:Имя", form.RukNameEdit.Text);
                // Optional fields such as patronymic, phone and email are left out when blank
                // rather than written as empty elements.
                if (!String.IsNullOrWhiteSpace(form.RukPatronymicEdit.Text))
                {
                    XmlUtil.AppendNode(fioNode, "УТ2:Отчество", form.RukPatronymicEdit.Text);
                }
                // СНИЛС appears only in the entrepreneur branch.
                XmlUtil.AppendNode(ipNode, "УТ2:СНИЛС", form.AbnSnilsEdit.Text);
                XmlUtil.AppendNode(ipNode, "УТ2:ИНН", form.AbnINNLabel.Text);
                if (!String.IsNullOrWhiteSpace(form.AbnPhoneEdit.Text))
                {
                    XmlUtil.AppendNode(ipNode, "УТ2:Телефон", form.AbnPhoneEdit.Text);
                }
                if (!String.IsNullOrWhiteSpace(form.AbnEmailEdit.Text))
                {
                    XmlUtil.AppendNode(ipNode, "УТ2:АдресЭлПочты", form.AbnEmailEdit.Text);
                }
            } else
            {
                // Full and short names, INN and KPP are always written in this branch, even when
                // their fields are empty.
                XmlElement ylNode = XmlUtil.AppendNode(strahNode, "ЮЛ");
                XmlUtil.AppendNodeWithNamespace(ylNode, "РегНомер", "http://пф.рф/УТ/2017-08-21", form.AbnRegNumLabel.Text);
                XmlUtil.AppendNode(ylNode, "УТ2:Наименование", form.AbnFullNameEdit.Text);
                XmlUtil.AppendNode(ylNode, "УТ2:НаименованиеКраткое", form.AbnShortNameEdit.Text);
                XmlUtil.AppendNode(ylNode, "УТ2:ИНН", form.AbnINNLabel.Text);
                XmlUtil.AppendNode(ylNode, "УТ2:КПП", form.AbnKPPLabel.Text);
                if (!String.IsNullOrWhiteSpace(form.AbnPhoneEdit.Text))
                {
                    XmlUtil.AppendNode(ylNode, "УТ2:Телефон", form.AbnPhoneEdit.Text);
                }
                if (!String.IsNullOrWhiteSpace(form.AbnEmailEdit.Text))
                {
                    XmlUtil.AppendNode(ylNode, "УТ2:АдресЭлПочты", form.AbnEmailEdit.Text);
                }
            }

            // The operator block is always written, and all four of its values come from labels.
            XmlElement operNode = XmlUtil.AppendNode(zpedNode, "Оператор");
            XmlUtil.AppendNode(operNode, "УТ2:РегНомер", form.OperatorRegNumLabel.Text);
            XmlUtil.AppendNode(operNode, "УТ2:НаименованиеКраткое", form.OperatorNameLabel.Text);
            XmlUtil.AppendNode(operNode, "УТ2:ИНН", form.OperatorINNLabel.Text);
            XmlUtil.AppendNode(operNode, "УТ2:КПП", form.OperatorKPPLabel.Text);
            // The representative block is written only when a position is filled in; inside it,
            // blank name parts are skipped.
            if (!string.IsNullOrWhiteSpace(form.RukPositionEdit.Text))
            {
                //Если есть руководитель компании, то в элементе <ПредставительСотрудник> указываются реквизиты руководитель
                XmlElement predsotrNode = XmlUtil.AppendNode(zpedNode, "ПредставительСотрудник");
                // If every name part is blank, this ФИО element stays empty.
                XmlElement fioNode2 = XmlUtil.AppendNode(predsotrNode, "УТ2:ФИО");
                if (!string.IsNullOrWhiteSpace(form.RukSurnameEdit.Text))
                {
                    XmlUtil.AppendNode(fioNode2, "УТ2:Фамилия", form.RukSurnameEdit.Text);
                }
                if (!string.IsNullOrWhiteSpace(form.RukNameEdit.Text))
                {
                    XmlUtil.AppendNode(fioNode2, "УТ2:Имя", form.RukNameEdit.Text);
                }
                if (!string.IsNullOrWhiteSpace(form.RukPatronymicEdit.Text))
                {
                    XmlUtil.AppendNode(fioNode2, "УТ2:Отчество", form.RukPatronymicEdit.Text);
                }
                XmlUtil.AppendNode(predsotrNode, "УТ2:Должность", form.RukPositionEdit.Text);
            }

            // Appended to the root, so it follows ЗПЭД in document order.
            XmlElement inf = XmlUtil.AppendNode(root, "СлужебнаяИнформация");
            // The stored GUID has no dashes, so the dashed form is restored here for the file.
            XmlUtil.AppendNode(inf, "АФ5:GUID", TextUtils.getGUIDWithDases(form.Document.GUID));
            // Local time to the second, with no time-zone offset.
            XmlUtil.AppendNode(inf, "АФ5:ДатаВремя", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
        }

        /// <summary>
        /// Called by the base addPFRNamespaces after it declares АФ5 and УТ2.
        /// </summary>
        protected override void addExtraNamespaces(XmlNode root)
        {
            XmlUtil.addNameSpace(root, EDO_PREFIX, EDO_NS);
        }
    }
}
