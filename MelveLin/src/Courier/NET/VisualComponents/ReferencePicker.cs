/*
 * Field that stores the key of a reference-book record and displays the record's text. A key
 * arrives by picking from the reference dialog (selectEntry), by setValue or loadFromXML, or, when
 * typing is allowed, from the text itself. setText changes the display without disturbing
 * selectedKey. Entries are looked up again on each findEntry, and lookup failures fall back to
 * showing the key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Выбор записи справочника ReferenceCategory (с условием отбора SelectCriteria). Значение —
	/// ключ записи; в поле показывается текст по TextTemplate (или ключ при UseKeyAsValueText).
	/// В узле документа хранится как &lt;XmlTagName value="ключ"&gt;текст&lt;/XmlTagName&gt;.
	/// </summary>
	public class ReferencePicker : UserControl, ICourierVisualComponent
	{
		/// <summary>
		/// Read-only by default, so only a selection can set the key.
		/// </summary>
		public CourierTextBox textBox;
		protected Button selectButton;
		/// <summary>
		/// Current key. getValue returns it unless keys are typed directly.
		/// </summary>
		protected string selectedKey = "";
		private string referenceCategory;

		public event CheckFieldEventHandler CustomCheck;

		public ReferencePicker()
		{
			textBox = new CourierTextBox();
			textBox.ReadOnly = true;
			selectButton = new Button();
			selectButton.Text = "...";
			selectButton.Width = 24;
			selectButton.Click += (s, e) => selectFromReference();
			textBox.TextChanged += (s, e) => {
				// Only user typing in an editable box updates the key; text set through setText is
				// skipped by the updatingText flag.
				if (!textBox.ReadOnly && !updatingText) selectedKey = textBox.Text;
				OnTextChanged(e);
			};
			Controls.Add(textBox);
			Controls.Add(selectButton);
			// Setting Height triggers OnResize, and therefore layoutControls, while still in the
			// constructor.
			Height = textBox.PreferredHeight;
			layoutControls();
		}

		private bool updatingText;

		public string XmlTagName { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		public string SelectCriteria { get; set; }
		/// <summary>Шаблон текста записи, например "${Название}"</summary>
		public string TextTemplate { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		public string ReferenceCategory {
			get { return referenceCategory; }
			set { referenceCategory = value; }
		}

		public bool Required { get { return textBox.Required; } set { textBox.Required = value; } }
		public string ToolTipText { get { return textBox.ToolTipText; } set { textBox.ToolTipText = value; } }

		/// <summary>Разрешить ввод значения, которого нет в справочнике</summary>
		public bool AllowCustomValue {
			get { return !textBox.ReadOnly; }
			// Re-applies the background for Required after ReadOnly has been toggled.
			set { textBox.ReadOnly = !value; textBox.BackColor = VisualComponentUtils.getBackColor(Required); }
		}

		private bool useKeyAsValueText;
		/// <summary>Показывать в поле ключ записи (его можно и ввести)</summary>
		public bool UseKeyAsValueText {
			get { return useKeyAsValueText; }
			// Key mode needs an editable box; turning it off leaves AllowCustomValue as it was.
			set { useKeyAsValueText = value; if (value) AllowCustomValue = true; }
		}

		public string SelectedKey { get { return getValue(); } }

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			layoutControls();
		}

		protected virtual void layoutControls()
		{
			// Guards against layout calls made during base construction, before the button exists.
			if (selectButton == null) return;
			selectButton.Height = textBox.Height;
			selectButton.Location = new Point(ClientSize.Width - selectButton.Width, 0);
			textBox.Location = new Point(0, 0);
			textBox.Width = Math.Max(10, ClientSize.Width - selectButton.Width - 2);
		}

		public virtual void refreshReference()
		{
			// Resolves the display text again for the current key, for example after the reference
			// data changes.
			setValue(selectedKey);
		}

		protected List<CourierRefEntry> getEntries()
		{
			return VisualComponentUtils.getReferenceEntries(ReferenceCategory, SelectCriteria);
		}

		protected CourierRefEntry findEntry(string key)
		{
			// Errors while reading entries are swallowed and give null, so callers fall back to
			// showing the key or the stored text.
			if (String.IsNullOrEmpty(key)) return null;
			try {
				foreach (CourierRefEntry e in getEntries())
					if (e.Key == key) return e;
			} catch {
			}
			return null;
		}

		public string getEntryText(CourierRefEntry entry)
		{
			if (useKeyAsValueText) return entry.Key;
			// Without TextTemplate, "${Val1}" is used; field names in the template are resolved
			// through getRefEntryField.
			string tpl = String.IsNullOrEmpty(TextTemplate) ? "${Val1}" : TextTemplate;
			return VisualComponentUtils.formatTemplate(tpl, n => VisualComponentUtils.getRefEntryField(entry, n));
		}

		/// <summary>
		/// Выбор записи в окне справочника
		/// </summary>
		protected virtual void selectFromReference()
		{
			using (ReferenceForm frm = new ReferenceForm()) {
				frm.CategoryName = ReferenceCategory;
				frm.Filter = SelectCriteria;
				CourierRefEntry entry = frm.showSelectSingleDialog();
				if (entry != null) selectEntry(entry);
			}
		}

		public void selectEntry(CourierRefEntry entry)
		{
			selectedKey = entry.Key;
			setText(getEntryText(entry));
		}

		protected void setText(string text)
		{
			updatingText = true;
			try {
				textBox.Text = text;
			} finally {
				updatingText = false;
			}
		}

		public string getValue()
		{
			// In key mode, the trimmed typed text is the value. In any other mode, selectedKey is
			// returned, which the TextChanged handler keeps equal to the typed text when custom
			// values are allowed.
			if (!textBox.ReadOnly && useKeyAsValueText) return textBox.Text.Trim();
			return selectedKey ?? "";
		}

		public void setValue(string value)
		{
			selectedKey = value ?? "";
			CourierRefEntry e = findEntry(selectedKey);
			// A key with no matching entry is shown as it is.
			setText(e != null ? getEntryText(e) : selectedKey);
		}

		public bool check(out string errorMessage)
		{
			return VisualComponentUtils.check(this, CustomCheck, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			XmlElement e = VisualComponentUtils.getFieldNode(docNode, XmlTagName, false);
			if (e == null) return;
			// The value attribute holds the key. Without it, the inner text serves as the key, as
			// in plain text fields.
			string key = e.HasAttribute("value") ? e.GetAttribute("value") : e.InnerText;
			selectedKey = key;
			CourierRefEntry entry = findEntry(key);
			// Display text is the entry text when found. Otherwise it is the key in key mode, or
			// the text stored in the document: <Tag value="12">Text</Tag> with no entry 12 shows
			// "Text".
			setText(entry != null ? getEntryText(entry) : (useKeyAsValueText ? key : e.InnerText));
		}

		public void saveToXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			XmlElement e = VisualComponentUtils.getFieldNode(docNode, XmlTagName, true);
			// Writes the same shape loadFromXML reads: the key in the value attribute and the
			// shown text as the content.
			e.SetAttribute("value", getValue());
			e.InnerText = textBox.Text;
		}
	}
}
