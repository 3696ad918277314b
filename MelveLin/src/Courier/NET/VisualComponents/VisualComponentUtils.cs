using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Общие действия над полями форм (ICourierVisualComponent): обход, проверка, сохранение и
	/// загрузка значений в узел документа, вывод во внешний (транспортный) XML.
	/// </summary>
	public static class VisualComponentUtils
	{
		/// <summary>
		/// Все поля с данными внутри контрола, в порядке расположения (вложенные контейнеры обходятся)
		/// </summary>
		public static List<ICourierVisualComponent> getAllDatafieldControls(Control parent)
		{
			List<ICourierVisualComponent> res = new List<ICourierVisualComponent>();
			collect(parent, res);
			return res;
		}

		private static void collect(Control parent, List<ICourierVisualComponent> res)
		{
			if (parent == null) return;
			foreach (Control c in parent.Controls) {
				ICourierVisualComponent vc = c as ICourierVisualComponent;
				if (vc != null && !String.IsNullOrEmpty(vc.XmlTagName)) res.Add(vc);
				// поля внутри составных полей (CourierLabeledEdit и т.п.) принадлежат им самим
				if (vc == null) collect(c, res);
			}
		}

		/// <summary>
		/// Связать поля с формой
		/// </summary>
		public static void initChildControls(Form form, Control parent)
		{
			if (form == null) form = parent as Form ?? (parent == null ? null : parent.FindForm());
			foreach (ICourierVisualComponent vc in getAllDatafieldControls(parent))
				vc.form = form;
		}

		/// <summary>
		/// Проверка одного значения по правилам поля. Пустое обязательное поле и значение, не
		/// соответствующее шаблону CheckPattern, дают ошибку.
		/// </summary>
		public static bool checkValue(ICourierVisualComponent vc, string value, out string errorMessage)
		{
			errorMessage = "";
			string name = String.IsNullOrEmpty(vc.Description) ? vc.XmlTagName : vc.Description;
			if (String.IsNullOrEmpty(value)) {
				if (vc.Required && !vc.DontCheckEmpty) {
					errorMessage = "Не заполнено обязательное поле \"" + name + "\"";
					return false;
				}
				return true;
			}
			if (!String.IsNullOrEmpty(vc.CheckPattern)) {
				bool ok;
				try {
					ok = Regex.IsMatch(value, vc.CheckPattern);
				} catch (ArgumentException) {
					ok = true;
				}
				if (!ok) {
					errorMessage = "Значение поля \"" + name + "\" не соответствует формату: " + value;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Вызвать дополнительную проверку поля (событие CustomCheck)
		/// </summary>
		public static bool runCustomCheck(CheckFieldEventHandler handler, object sender, out string errorMessage)
		{
			errorMessage = "";
			if (handler == null) return true;
			foreach (CheckFieldEventHandler h in handler.GetInvocationList()) {
				string msg;
				if (!h(sender, out msg)) {
					errorMessage = msg;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Проверить все доступные поля внутри контрола; список ошибок через перевод строки
		/// </summary>
		public static bool checkControls(Control parent, out string errors)
		{
			errors = "";
			bool res = true;
			foreach (ICourierVisualComponent vc in getAllDatafieldControls(parent)) {
				Control c = vc as Control;
				if (c != null && (!c.Enabled || isHiddenByForm(c, parent))) continue;
				string msg;
				if (!vc.check(out msg)) {
					res = false;
					errors += msg + "\r\n";
				}
			}
			return res;
		}

		private static readonly System.Reflection.FieldInfo monoOwnVisible = typeof(Control).GetField("is_visible", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		private static readonly System.Reflection.MethodInfo netGetState = typeof(Control).GetMethod("GetState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(int) }, null);

		/// <summary>
		/// Поле скрыто формой (Visible = false у него или у его контейнера внутри form), а не тем, что не выбрана его вкладка
		/// или форма еще не показана. Control.Visible этого не различает, поэтому читается собственный признак
		/// видимости контрола (Mono: is_visible, .NET: GetState(STATE_VISIBLE))
		/// </summary>
		private static bool isHiddenByForm(Control c, Control form)
		{
			for (; c != null && c != form; c = c.Parent) {
				if (c is TabPage) continue;
				object own = monoOwnVisible != null ? monoOwnVisible.GetValue(c) : netGetState != null ? netGetState.Invoke(c, new object[] { 2 }) : true;
				if (!(bool)own) return true;
			}
			return false;
		}

		/// <summary>
		/// Записать значения всех полей в узел документа (каждое поле — подузел XmlTagName)
		/// </summary>
		public static void saveControlsState(Control parent, XmlNode docNode)
		{
			foreach (ICourierVisualComponent vc in getAllDatafieldControls(parent))
				vc.saveToXML(docNode);
		}

		/// <summary>
		/// Загрузить значения всех полей из узла документа; отсутствующие подузлы оставляют поле как есть
		/// </summary>
		public static void restoreControlsState(Control parent, XmlNode docNode)
		{
			if (docNode == null) return;
			foreach (ICourierVisualComponent vc in getAllDatafieldControls(parent))
				vc.loadFromXML(docNode);
		}

		/// <summary>
		/// Перечитать справочники у полей, связанных с категорией справочника
		/// </summary>
		public static void refreshAfterReferenceUpdate(Control parent, string category)
		{
			foreach (ICourierVisualComponent vc in getAllDatafieldControls(parent)) {
				ReferencePicker rp = vc as ReferencePicker;
				if (rp != null && rp.ReferenceCategory == category) rp.refreshReference();
				CourierComboBox cb = vc as CourierComboBox;
				if (cb != null && cb.Reference == category) cb.refreshReference();
			}
		}

		/// <summary>
		/// Вывести поля, у которых задан ExternalXMLField, во внешний XML (атрибутом или подузлом)
		/// </summary>
		public static void writeXMLForTransport(Control parent, XmlNode parentNode)
		{
			foreach (Control c in parent.Controls) {
				CourierGroupBox gb = c as CourierGroupBox;
				if (gb != null) {
					gb.writeXMLForTransport(parentNode);
					continue;
				}
				ICourierVisualComponent vc = c as ICourierVisualComponent;
				if (vc == null) {
					writeXMLForTransport(c, parentNode);
					continue;
				}
				if (String.IsNullOrEmpty(vc.ExternalXMLField)) continue;
				CourierGridView grid = c as CourierGridView;
				if (grid != null) {
					grid.writeXMLForTransport(parentNode);
					continue;
				}
				CourierDatePicker dp = c as CourierDatePicker;
				if (dp != null && dp.writeXMLForTransport(parentNode)) continue;
				writeExternalValue(vc, parentNode, vc.getValue());
			}
		}

		public static void writeExternalValue(ICourierVisualComponent vc, XmlNode parentNode, string value)
		{
			if (String.IsNullOrEmpty(value) && !vc.ExternalXMLWriteEmpty) return;
			XmlDocument doc = parentNode as XmlDocument ?? parentNode.OwnerDocument;
			if (vc.IsExternalXMLAttr) {
				XmlAttribute a = doc.CreateAttribute(vc.ExternalXMLField);
				a.Value = value ?? "";
				parentNode.Attributes.Append(a);
			} else {
				XmlElement e = doc.CreateElement(vc.ExternalXMLField);
				e.InnerText = value ?? "";
				parentNode.AppendChild(e);
			}
		}

		/// <summary>
		/// Подузел с именем поля (создается при необходимости)
		/// </summary>
		public static XmlElement getFieldNode(XmlNode docNode, string tagName, bool create)
		{
			foreach (XmlNode n in docNode.ChildNodes)
				if (n.NodeType == XmlNodeType.Element && n.Name == tagName) return (XmlElement)n;
			if (!create) return null;
			XmlDocument doc = docNode as XmlDocument ?? docNode.OwnerDocument;
			XmlElement e = doc.CreateElement(tagName);
			docNode.AppendChild(e);
			return e;
		}

		/// <summary>
		/// Значение поля из узла документа: null, если подузла нет
		/// </summary>
		public static string readField(XmlNode docNode, string tagName)
		{
			if (docNode == null || String.IsNullOrEmpty(tagName)) return null;
			XmlElement e = getFieldNode(docNode, tagName, false);
			return e == null ? null : e.InnerText;
		}

		public static void writeField(XmlNode docNode, string tagName, string value)
		{
			if (docNode == null || String.IsNullOrEmpty(tagName)) return;
			getFieldNode(docNode, tagName, true).InnerText = value ?? "";
		}

		/// <summary>
		/// Фон поля по его обязательности
		/// </summary>
		public static Color getBackColor(bool required)
		{
			return required ? CourierTextBox.REQUIRED_BGCOLOR : CourierTextBox.NOT_REQUIRED_BGCOLOR;
		}
			/// <summary>
		/// Подстановка значений в шаблон вида "${ABN_CODE} ${ABN_NAME}"
		/// </summary>
		public static string formatTemplate(string template, Func<string, string> getter)
		{
			return Regex.Replace(template ?? "", @"\$\{([^}]+)\}", m => getter(m.Groups[1].Value) ?? "").Trim();
		}

		/// <summary>
		/// Значение столбца записи справочника по имени из шаблона
		/// </summary>
		public static string getRefEntryField(CourierRefEntry entry, string name)
		{
			switch (name) {
				case "Key": case "REF_KEY": return entry.Key;
				case "Value": case "Val1": case "REF_VALUE": return entry.Value;
				case "Val2": return entry.Val2;
				case "Val3": return entry.Val3;
				case "Val4": return entry.Val4;
			}
			try {
				object v = entry.getColumnValue(name);
				return v == null ? "" : v.ToString();
			} catch {
				return "";
			}
		}

		/// <summary>
		/// Записи категории справочника (условие отбора — SQL-условие, как его задают формы)
		/// </summary>
		public static List<CourierRefEntry> getReferenceEntries(string category, string criteria)
		{
			if (String.IsNullOrEmpty(category) || CourierEngine.Instance == null || CourierEngine.Instance.Reference == null)
				return new List<CourierRefEntry>();
			return CourierEngine.Instance.Reference.getAllEntries(category, criteria ?? "", "REF_KEY") ?? new List<CourierRefEntry>();
		}

		public static bool check(ICourierVisualComponent vc, CheckFieldEventHandler customCheck, out string errorMessage)
		{
			return checkValue(vc, vc.getValue(), out errorMessage) && runCustomCheck(customCheck, vc, out errorMessage);
		}

		public static void loadValue(ICourierVisualComponent vc, XmlNode docNode)
		{
			string v = readField(docNode, vc.XmlTagName);
			if (v != null) vc.setValue(v);
		}
	}
}
