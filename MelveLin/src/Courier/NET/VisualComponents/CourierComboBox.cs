/*
 * A combo box field that holds two kinds of items: designer strings, and items loaded from a
 * reference category. Designer strings containing '|' are turned into TextAndValueItem by
 * normalizeItems. Loaded items are tracked in loadedItems, so refreshReference and subclasses
 * replace only those items. getValue and setValue translate between the stored value and the
 * selection, and they, handle creation, selection changes and drop-down all call normalizeItems,
 * so designer strings are converted before they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Выпадающий список формы. Строки списка вида "текст|значение" становятся TextAndValueItem;
	/// при заданном Reference список заполняется записями категории справочника (текст по
	/// ItemTextFormat, значение — ключ записи). В узле документа хранится значение.
	/// </summary>
	public class CourierComboBox : ComboBox, ICourierVisualComponent
	{
		private bool required;
		private string reference;
		private ToolTip toolTip;
		private string toolTipText;
		private bool normalizing;
		/// <summary>
		/// Items added through addLoadedItem; only these are removed by removeLoadedItems.
		/// </summary>
		private readonly List<object> loadedItems = new List<object>();

		public event CheckFieldEventHandler CustomCheck;

		public string XmlTagName { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		public string ItemTextFormat { get; set; }
		public bool ShowItemsToolTip { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		public bool Required {
			get { return required; }
			// Setting Required also changes the background color, so required fields look
			// different.
			set { required = value; BackColor = VisualComponentUtils.getBackColor(value); }
		}

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}

		/// <summary>Категория справочника, которой заполняется список</summary>
		public string Reference {
			get { return reference; }
			// Setting a category reloads the items at once.
			set { reference = value; refreshReference(); }
		}

		/// <summary>
		/// Перечитать записи справочника (строки, добавленные в дизайнере, остаются)
		/// </summary>
		public void refreshReference()
		{
			// Skipped while plugins are loading, and the current items stay when the lookup
			// throws.
			if (String.IsNullOrEmpty(reference) || MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
			List<CourierRefEntry> entries;
			try {
				entries = VisualComponentUtils.getReferenceEntries(reference, "");
			} catch {
				return;
			}
			// The value is kept instead of the index, because the loaded items may change, and
			// setValue restores it afterwards.
			string val = SelectedIndex >= 0 ? getValue() : null;
			removeLoadedItems();
			// Without a template, the text shows the entry's Val1 field.
			string fmt = String.IsNullOrEmpty(ItemTextFormat) ? "${Val1}" : ItemTextFormat;
			foreach (CourierRefEntry e in entries) {
				CourierRefEntry entry = e;
				addLoadedItem(new TextAndValueItem(VisualComponentUtils.formatTemplate(fmt, n => VisualComponentUtils.getRefEntryField(entry, n)), entry.Key));
			}
			if (val != null) setValue(val);
		}

		protected void removeLoadedItems()
		{
			foreach (object o in loadedItems) Items.Remove(o);
			loadedItems.Clear();
		}

		protected void addLoadedItem(object item)
		{
			loadedItems.Add(item);
			Items.Add(item);
		}

		/// <summary>
		/// Строки "текст|значение" заменяются элементами TextAndValueItem
		/// </summary>
		protected void normalizeItems()
		{
			// Replacing an item can raise a selection change that calls back in here. The flag
			// stops that recursion, and OnSelectedIndexChanged swallows events raised meanwhile.
			if (normalizing) return;
			normalizing = true;
			try {
				for (int i = 0; i < Items.Count; i++) {
					string s = Items[i] as string;
					if (s == null) continue;
					// The value is taken after the last '|', so "A|B|C" becomes text "A|B" and
					// value "C". Strings with no '|' stay plain strings.
					int p = s.LastIndexOf('|');
					if (p < 0) continue;
					Items[i] = new TextAndValueItem(s.Substring(0, p), s.Substring(p + 1));
				}
			} finally {
				normalizing = false;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			normalizeItems();
			base.OnHandleCreated(e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (normalizing) return;
			normalizeItems();
			base.OnSelectedIndexChanged(e);
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			normalizeItems();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			// OnDrawItem fires only in owner-drawn modes. There, the tooltip follows the
			// highlighted item as it is drawn.
			if (ShowItemsToolTip && toolTip != null && e.Index >= 0 && (e.State & DrawItemState.Selected) != 0)
				toolTip.SetToolTip(this, GetItemText(Items[e.Index]));
		}

		/// <summary>
		/// Значение выбранного элемента (для TextAndValueItem — value), иначе введенный текст
		/// </summary>
		public string getValue()
		{
			normalizeItems();
			TextAndValueItem item = SelectedItem as TextAndValueItem;
			// Plain string items and typed text are returned as the displayed Text.
			if (item != null) return item.value;
			return Text;
		}

		public void setValue(string value)
		{
			normalizeItems();
			value = value ?? "";
			for (int i = 0; i < Items.Count; i++) {
				TextAndValueItem item = Items[i] as TextAndValueItem;
				// A TextAndValueItem matches by value or by text, and any other item by its
				// display text. The first match wins.
				if ((item != null && (item.value == value || item.text == value)) || (item == null && GetItemText(Items[i]) == value)) {
					SelectedIndex = i;
					return;
				}
			}
			// In editable styles an unmatched value is shown as typed text. In DropDownList style
			// only an empty value clears the selection, and other unmatched values leave it
			// unchanged.
			if (DropDownStyle != ComboBoxStyle.DropDownList) Text = value;
			else if (value == "") SelectedIndex = -1;
		}

		public bool check(out string errorMessage)
		{
			return VisualComponentUtils.check(this, CustomCheck, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			VisualComponentUtils.loadValue(this, docNode);
		}

		public void saveToXML(XmlNode docNode)
		{
			VisualComponentUtils.writeField(docNode, XmlTagName, getValue());
		}
	}
}
