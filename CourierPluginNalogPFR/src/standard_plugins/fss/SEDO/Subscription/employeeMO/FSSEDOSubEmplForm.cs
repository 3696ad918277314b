/*
 * A SEDO form for message 3 that subscribes the insurer's employees to notices about status
 * changes of their electronic sick-leave certificates. The user types SNILS numbers one per line,
 * and a regular expression checks the text. generateTransportXml turns each line into a
 * digits-only snils element under recipientList, inside a root element in the ARM v01 namespace.
 * MessageType and RootName are virtual, so a derived form can send another message and root
 * element with the same list-building code. showDocPreview renders that transport XML with an XSL
 * template chosen by DocType and DocCode.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Подписка работников страхователя на уведомления об изменении статуса их ЭЛН в МО (сообщение 3,
    /// subscribeRecipientRequest): СНИЛС работников, по одному в строке
    /// </summary>
    [CourierDocForm]
    public class FSSEDOSubEmplForm : FSSEDOBaseDocForm
    {
        public CourierTextBox SnilsListEdit;

        /// <summary>
        /// Virtual so that a subclass can reuse the headers and the recipient list with a different
        /// message type. addExtraHeaders and generateTransportXml read it on every call.
        /// </summary>
        protected virtual string MessageType { get { return "3"; } }
        protected virtual string RootName { get { return "subscribeRecipientRequest"; } }

        public FSSEDOSubEmplForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ПодпЗастрМО";
            DocVersion = "";
            Text = "Подписка работников на уведомления об изменении статуса ЭЛН в МО";
            ClientSize = new Size(560, 420);

            Controls.Add(new Label() { Text = "СНИЛС работников (по одному в строке):", Location = new Point(12, 39), Size = new Size(530, 18) });
            SnilsListEdit = new CourierTextBox() { Location = new Point(12, 60), Size = new Size(530, 280), Multiline = true, ScrollBars = ScrollBars.Vertical,
                XmlTagName = "СНИЛС", Description = "СНИЛС работников", Required = true };
            // The whole text must be one or more 11-digit numbers separated by whitespace,
            // including line breaks. A dash may follow the third and sixth digits, and a space or
            // dash may come before the last two, as in "111-222-333 44" or "11122233344".
            SnilsListEdit.CheckPattern = "^\\s*([0-9]{3}-?[0-9]{3}-?[0-9]{3}[ -]?[0-9]{2}\\s*)+$";
            Controls.Add(SnilsListEdit);
        }

        public override void addExtraHeaders(XmlNode docXmlNode)
        {
            Document.addXmlDocHeader(docXmlNode, "InteractionType", "2", true);
            Document.addXmlDocHeader(docXmlNode, "MessageType", MessageType, true);
        }

        /// <summary>
        /// Просмотр по шаблону ФССЭДО_&lt;код&gt;, как его смотрит плагин правки подписки (FSSEDOEditSubEmplPlugin): тот
        /// не из FSSEDOEditPlugin, через который показывает просмотр базовая форма
        /// </summary>
        protected override void showDocPreview()
        {
            // The template path comes from DocType and DocCode, for example
            // xml/ФССЭДО_ПодпЗастрМО.xsl.saxon under the startup folder, so a subclass with
            // another DocCode needs its own file. If the file is missing, File.ReadAllBytes
            // throws.
            byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/xml/" + DocType + "_" + DocCode + ".xsl.saxon");
            GenericArmGUI.getInstance().showWithSaxon(Document, generateTransportXml(), xsl, true);
        }

        public override byte[] generateTransportXml()
        {
            string ns = FSSEDOSOAPBase.XML_NS_FSS_INTEGR_SEDO_ARM_V01_NS;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement(RootName, ns));
            XmlElement list = (XmlElement)root.AppendChild(doc.CreateElement("recipientList", ns));
            // Splitting on both CR and LF with RemoveEmptyEntries keeps a CRLF pair or a blank
            // line from producing an empty entry.
            foreach (string line in SnilsListEdit.getValue().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only digits are kept, so "111-222-333 44" becomes "11122233344"; a line with no
                // digits is skipped and adds no element.
                string snils = new string(Array.FindAll(line.ToCharArray(), char.IsDigit));
                if (snils.Length > 0)
                    list.AppendChild(doc.CreateElement("snils", ns)).InnerText = snils;
            }
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
