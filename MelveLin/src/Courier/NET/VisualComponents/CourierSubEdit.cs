/*
 * Hosts a nested sub-document inside one field: the sub-form's data is kept in a private
 * XmlDocument whose root is copied in from the document node and copied back out again. The field
 * shows text lines filled from that data, plus a button that opens the sub-form to edit it. The
 * sub-form is created lazily through the engine's plugin manager and is cached. Editing works on a
 * clone, and the clone replaces the stored root only when the sub-form reports success. check
 * reuses the same cached sub-form, loading the stored data into it and running its field checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Вложенная форма: данные подчиненной формы документа типа SubEditForm хранятся внутри
	/// подузла XmlTagName; на месте поля выводятся строки InfoLabelTemplate ({$путь} — значение
	/// по пути внутри подузла) и кнопка изменения.
	/// </summary>
	public class CourierSubEdit : UserControl, ICourierVisualComponent
	{
		/// <summary>
		/// Shows the text built by updateInfoLabel from InfoLabelTemplate; AutoEllipsis cuts lines
		/// that do not fit.
		/// </summary>
		private Label infoLabel;
		private Button editButton;
		/// <summary>
		/// Private copy of the sub-document. When null, getDataNode creates an empty root on first
		/// use.
		/// </summary>
		private XmlDocument data;
		/// <summary>
		/// Cached sub-form, shared by EditSubForm and check.
		/// </summary>
		private CourierDocumentBaseForm subForm;

		/// <summary>Вызывается перед показом подчиненной формы (форма уже создана)</summary>
		public event EventHandler BeforeFormShown;
		public event CheckFieldEventHandler CustomCheck;

		public CourierSubEdit()
		{
			infoLabel = new Label();
			infoLabel.AutoEllipsis = true;
			editButton = new Button();
			editButton.Text = "Изменить...";
			editButton.AutoSize = true;
			editButton.Click += (s, e) => EditSubForm();
			Controls.Add(infoLabel);
			Controls.Add(editButton);
			layoutControls();
		}

		public string XmlTagName { get; set; }
		public bool Required { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		public string ToolTipText { get; set; }
		/// <summary>Тип документа подчиненной формы</summary>
		public string SubEditForm { get; set; }
		public string[] InfoLabelTemplate { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		/// <summary>
		/// Подчиненная форма (создается при первом обращении)
		/// </summary>
		public CourierDocumentBaseForm subEditForm {
			get {
				// The form is only built at run time, when SubEditForm is set and an engine
				// exists. If the plugin manager returns null, subForm stays null and creation is
				// retried on the next access.
				if (subForm == null && !String.IsNullOrEmpty(SubEditForm) && CourierEngine.Instance != null && !DesignMode) {
					subForm = CourierEngine.Instance.PluginsManager.getDocFormPlugin(SubEditForm, "", "");
					// getDocFormPlugin only instantiates the form, so it is initialised here once,
					// before any use.
					if (subForm != null) subForm.init(CourierEngine.Instance);
				}
				return subForm;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			layoutControls();
		}

		private void layoutControls()
		{
			// OnResize can fire during base construction, before the controls are assigned.
			if (editButton == null) return;
			// Button at the top-right corner with a 2px margin; the label takes the width to its
			// left, but never less than 10px.
			editButton.Location = new Point(ClientSize.Width - editButton.Width - 2, 2);
			infoLabel.Location = new Point(2, 2);
			infoLabel.Size = new Size(Math.Max(10, editButton.Left - 6), Math.Max(10, ClientSize.Height - 4));
		}

		/// <summary>Узел с данными подчиненной формы</summary>
		public XmlElement getDataNode()
		{
			if (data == null) {
				data = new XmlDocument();
				// Never returns null: an empty root is created, named XmlTagName or "SubEdit" when
				// the name is empty.
				data.AppendChild(data.CreateElement(String.IsNullOrEmpty(XmlTagName) ? "SubEdit" : XmlTagName));
			}
			return data.DocumentElement;
		}

		public void EditSubForm()
		{
			CourierDocumentBaseForm frm = subEditForm;
			if (frm == null) return;
			// Raised on every edit, before the cached form is used, so handlers can set it up
			// again each time.
			if (BeforeFormShown != null) BeforeFormShown(this, EventArgs.Empty);
			// A deep clone is edited, so a cancelled edit leaves the stored data untouched.
			XmlElement node = (XmlElement)getDataNode().CloneNode(true);
			if (frm.edit(node)) {
				// The edited clone belongs to the data document, so it is imported before it
				// replaces the root.
				data.ReplaceChild(data.ImportNode(node, true), data.DocumentElement);
				updateInfoLabel();
				// Raising TextChanged lets listeners on the control notice the sub-data changed.
				OnTextChanged(EventArgs.Empty);
			}
		}

		public void updateInfoLabel()
		{
			if (InfoLabelTemplate == null) return;
			XmlElement node = getDataNode();
			// Each {$path} is evaluated as XPath relative to the root. For example, "Total:
			// {$Sum}" with <Sum>5</Sum> becomes "Total: 5", and a path with no match becomes "".
			// With no template, the label keeps its text.
			string text = String.Join("\r\n", InfoLabelTemplate);
			infoLabel.Text = Regex.Replace(text, @"\{\$([^}]+)\}", m => {
				XmlNode n = node.SelectSingleNode(m.Groups[1].Value);
				return n == null ? "" : n.InnerText;
			});
		}

		/// <summary>Нет данных — пустая строка, иначе текст подузла</summary>
		public string getValue()
		{
			// Counts as empty when all text under the root is whitespace, even if elements or
			// attributes exist. Otherwise the whole root is returned as OuterXml.
			return getDataNode().InnerText.Trim() == "" ? "" : getDataNode().OuterXml;
		}

		public void setValue(string value)
		{
			data = null;
			if (!String.IsNullOrEmpty(value)) {
				try {
					data = new XmlDocument();
					data.LoadXml(value);
				} catch (XmlException) {
					data = null;
				}
			}
			updateInfoLabel();
		}

		/// <summary>
		/// Проверка сохраненных данных правилами полей подчиненной формы
		/// </summary>
		public bool check(out string errorMessage)
		{
			errorMessage = "";
			string name = String.IsNullOrEmpty(Description) ? XmlTagName : Description;
			// The label uses Description, falling back to XmlTagName. DontCheckEmpty turns off the
			// required check.
			if (Required && !DontCheckEmpty && getValue() == "") {
				errorMessage = "Не заполнены сведения \"" + name + "\"";
				return false;
			}
			CourierDocumentBaseForm frm = subEditForm;
			if (frm != null) {
				if (BeforeFormShown != null) BeforeFormShown(this, EventArgs.Empty);
				// The stored data is loaded into the sub-form so that its own field rules validate
				// it. Errors get the field name as a prefix.
				frm.loadFromXML(getDataNode());
				string errors;
				if (!frm.checkFields(out errors)) {
					errorMessage = name + ": " + errors.Trim();
					return false;
				}
			}
			return VisualComponentUtils.runCustomCheck(CustomCheck, this, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			XmlElement e = VisualComponentUtils.getFieldNode(docNode, XmlTagName, false);
			// With no matching element, the data loaded before is kept.
			if (e == null) return;
			data = new XmlDocument();
			// A copy is imported, so later edits never touch the caller's document until
			// saveToXML.
			data.AppendChild(data.ImportNode(e, true));
			updateInfoLabel();
		}

		public void saveToXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			XmlElement old = VisualComponentUtils.getFieldNode(docNode, XmlTagName, false);
			XmlDocument doc = docNode as XmlDocument ?? docNode.OwnerDocument;
			// The stored root is imported into the target document; it replaces an existing field
			// element or is appended.
			XmlNode n = doc.ImportNode(getDataNode(), true);
			if (old != null) docNode.ReplaceChild(n, old);
			else docNode.AppendChild(n);
		}
	}
}
