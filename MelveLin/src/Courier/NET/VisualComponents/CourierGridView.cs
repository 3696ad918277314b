/*
 * Implements ICourierVisualComponent over DataGridView, so the form utilities can check, save and
 * restore a whole table like any single field. Its value is the number of filled rows. Checking
 * matches the cells column by column against the lines of CheckPattern. saveToXML and loadFromXML
 * store the rows as child elements in column order. writeXMLForTransport writes them either
 * through a handler or as attribute rows.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Таблица формы. В узле документа хранится как &lt;XmlTagName&gt;&lt;Row&gt;&lt;столбец&gt;...&lt;/Row&gt;...;
	/// CheckPattern — по одному шаблону на строку для каждого столбца.
	/// </summary>
	public class CourierGridView : DataGridView, ICourierVisualComponent
	{
		public delegate XmlNode GenerateXMLEventHandler(object sender, XmlNode parent);

		public event GenerateXMLEventHandler GenerateExternalXml;
		public event CheckFieldEventHandler CustomCheck;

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
		public bool TrimTextValue { get; set; }
		/// <summary>Имена атрибутов строк во внешнем XML по столбцам, через ";"</summary>
		public string ExternalColumnAttrs { get; set; }
		/// <summary>Атрибут внешнего XML с числом строк</summary>
		public string TotalNumField { get; set; }
		/// <summary>Категория справочника, из которой можно добавлять строки</summary>
		public string RefCategory { get; set; }
		/// <summary>Столбцы справочника по столбцам таблицы, через ";"</summary>
		public string RefColumns { get; set; }
		public Control GridControls { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		private string cellText(DataGridViewCell cell)
		{
			string s = cell.Value == null ? "" : cell.Value.ToString();
			return TrimTextValue ? s.Trim() : s;
		}

		private string columnTag(int i)
		{
			string n = Columns[i].Name;
			// An unnamed column becomes "Col" plus its index, for example Col2; named columns are
			// encoded into valid XML names.
			return String.IsNullOrEmpty(n) ? "Col" + i : XmlConvert.EncodeLocalName(n);
		}

		/// <summary>Число заполненных строк</summary>
		public string getValue()
		{
			int n = 0;
			foreach (DataGridViewRow r in Rows) if (!r.IsNewRow) n++;
			// The placeholder new row is never counted; an empty table gives "" rather than "0",
			// which is what the Required check tests for.
			return n == 0 ? "" : n.ToString();
		}

		/// <summary>
		/// The row count cannot be set; rows arrive only through loadFromXML.
		/// </summary>
		public void setValue(string value)
		{
		}

		public bool check(out string errorMessage)
		{
			errorMessage = "";
			string name = String.IsNullOrEmpty(Description) ? XmlTagName : Description;
			if (Required && !DontCheckEmpty && getValue() == "") {
				errorMessage = "Не заполнена таблица \"" + name + "\"";
				return false;
			}
			if (!String.IsNullOrEmpty(CheckPattern)) {
				// Line i of the pattern applies to column i. Example: "\d+", then an empty line,
				// then ".+" means column 0 must contain digits, column 1 is not checked, and
				// column 2 must be non-empty. Columns past the last line are never checked.
				string[] patterns = CheckPattern.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
				foreach (DataGridViewRow r in Rows) {
					if (r.IsNewRow) continue;
					for (int c = 0; c < Columns.Count && c < patterns.Length; c++) {
						if (patterns[c] == "") continue;
						string v = cellText(r.Cells[c]);
						// Regex.IsMatch succeeds when any part of the text matches, so a pattern
						// has to be anchored to constrain the whole cell.
						if (!Regex.IsMatch(v, patterns[c])) {
							// Stops at the first bad cell; the row number is 1-based for the user.
							errorMessage = "Таблица \"" + name + "\", стр." + (r.Index + 1) + ": неверно заполнен столбец " + Columns[c].HeaderText + " [" + v + "]";
							return false;
						}
					}
				}
			}
			return VisualComponentUtils.runCustomCheck(CustomCheck, this, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			XmlElement e = VisualComponentUtils.getFieldNode(docNode, XmlTagName, false);
			if (e == null) return;
			// Existing rows are cleared only when the table node exists, so a document without
			// this node leaves the grid unchanged.
			Rows.Clear();
			foreach (XmlNode rn in e.ChildNodes) {
				if (rn.NodeType != XmlNodeType.Element) continue;
				object[] vals = new object[Columns.Count];
				int i = 0;
				foreach (XmlNode cn in rn.ChildNodes) {
					if (cn.NodeType != XmlNodeType.Element) continue;
					if (i >= vals.Length) break;
					// Cells are filled by the position of the child elements, not by their names;
					// extra children are dropped, and missing ones leave cells null.
					vals[i++] = cn.InnerText;
				}
				Rows.Add(vals);
			}
		}

		public void saveToXML(XmlNode docNode)
		{
			if (docNode == null || String.IsNullOrEmpty(XmlTagName)) return;
			// Commits the cell being edited, so its pending text is saved too.
			EndEdit();
			XmlElement e = VisualComponentUtils.getFieldNode(docNode, XmlTagName, true);
			// Clears any rows saved earlier, so repeated saves do not add duplicate rows.
			e.RemoveAll();
			foreach (DataGridViewRow r in Rows) {
				if (r.IsNewRow) continue;
				XmlElement row = (XmlElement)e.AppendChild(e.OwnerDocument.CreateElement("Row"));
				for (int c = 0; c < Columns.Count; c++)
					row.AppendChild(e.OwnerDocument.CreateElement(columnTag(c))).InnerText = cellText(r.Cells[c]);
			}
		}

		/// <summary>
		/// Вывод во внешний XML: обработчиком GenerateExternalXml, если он задан, иначе узлом
		/// ExternalXMLField со строками, столбцы которых — атрибуты ExternalColumnAttrs
		/// </summary>
		public void writeXMLForTransport(XmlNode parent)
		{
			if (GenerateExternalXml != null) {
				GenerateExternalXml(this, parent);
				return;
			}
			if (getValue() == "" && !ExternalXMLWriteEmpty) return;
			XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
			XmlElement root = (XmlElement)parent.AppendChild(doc.CreateElement(ExternalXMLField));
			string[] attrs = String.IsNullOrEmpty(ExternalColumnAttrs) ? new string[0] : ExternalColumnAttrs.Split(';');
			int n = 0;
			foreach (DataGridViewRow r in Rows) {
				if (r.IsNewRow) continue;
				n++;
				XmlElement row = (XmlElement)root.AppendChild(doc.CreateElement("Row"));
				for (int c = 0; c < Columns.Count; c++) {
					// An empty or missing attribute name falls back to the column's element name.
					string a = c < attrs.Length && attrs[c] != "" ? attrs[c] : columnTag(c);
					row.SetAttribute(a, cellText(r.Cells[c]));
				}
			}
			// n counts the written rows, so the attribute matches the number of Row elements.
			if (!String.IsNullOrEmpty(TotalNumField)) root.SetAttribute(TotalNumField, n.ToString());
		}
	}
}
