using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;

namespace MelveLin.GUI
{
	/// <summary>
	/// Форма параметров отчета. Поля строятся по описанию отчета (reports/&lt;имя&gt;.xml):
	/// &lt;ReportDesc Title="..."&gt;&lt;Params&gt;&lt;Param Name="@dateFrom" Title="С" Type="Date" Default="MonthStart"/&gt;...&lt;/Params&gt;&lt;SQL&gt;...&lt;/SQL&gt;&lt;/ReportDesc&gt;.
	/// Type: Date, Int или String (по умолчанию). Default для дат: Today, MonthStart, YearStart
	/// или дата в формате dd.MM.yyyy. Выбранные значения попадают в словарь Parameters под
	/// именами Name, а в данные отчета - узлами &lt;Param Name Title Value/&gt;.
	/// </summary>
	public class ReportParamsForm : SimpleOKCancelForm, IReportParamsForm
	{
		private readonly List<KeyValuePair<XmlElement, Control>> fields = new List<KeyValuePair<XmlElement, Control>>();

		public Dictionary<string, object> Parameters { get; set; }

		public ReportParamsForm()
		{
			Parameters = new Dictionary<string, object>();
			Text = "Параметры отчета";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Width = 420;
		}

		/// <summary>
		/// Поле ввода параметра по его имени (без учета "@"), null если такого нет
		/// </summary>
		public Control getField(string name)
		{
			foreach (var f in fields)
				if (f.Key.GetAttribute("Name").TrimStart('@') == name.TrimStart('@')) return f.Value;
			return null;
		}

		public bool getParameters(XmlDocument xmldesc, XmlNode verboseParamsNode)
		{
			string title = xmldesc.DocumentElement.GetAttribute("Title");
			if (!string.IsNullOrEmpty(title)) Text = "Параметры отчета: " + title;
			buildFields(xmldesc);
			// Отчет без параметров строится сразу
			if (fields.Count > 0 && ShowDialog() != DialogResult.OK) return false;

			Parameters.Clear();
			foreach (var f in fields)
			{
				string name = f.Key.GetAttribute("Name");
				object val;
				string verbose;
				if (f.Value is DateTimePicker)
				{
					DateTime d = ((DateTimePicker)f.Value).Value.Date;
					// Конечная дата периода берется включительно - до конца дня
					if (f.Key.GetAttribute("PeriodEnd") == "true") d = d.AddDays(1).AddSeconds(-1);
					val = d;
					verbose = d.ToString("dd.MM.yyyy");
				}
				else if (f.Key.GetAttribute("Type") == "Int")
				{
					int i;
					int.TryParse(f.Value.Text.Trim(), out i);
					val = i;
					verbose = i.ToString();
				}
				else
				{
					val = f.Value.Text;
					verbose = f.Value.Text;
				}
				Parameters[name] = val;
				if (verboseParamsNode != null)
				{
					XmlElement p = verboseParamsNode.OwnerDocument.CreateElement("Param");
					p.SetAttribute("Name", name.TrimStart('@'));
					p.SetAttribute("Title", f.Key.GetAttribute("Title"));
					p.SetAttribute("Value", verbose);
					verboseParamsNode.AppendChild(p);
				}
			}
			return true;
		}

		private void buildFields(XmlDocument xmldesc)
		{
			fields.Clear();
			int y = 12;
			foreach (XmlNode n in xmldesc.DocumentElement.GetElementsByTagName("Param"))
			{
				XmlElement p = n as XmlElement;
				if (p == null || string.IsNullOrEmpty(p.GetAttribute("Name"))) continue;
				Label l = new Label() { Text = p.GetAttribute("Title"), Location = new Point(12, y + 3), Width = 150 };
				Control c;
				string def = p.GetAttribute("Default");
				if (p.GetAttribute("Type") == "Date")
				{
					DateTimePicker dp = new DateTimePicker() { Format = DateTimePickerFormat.Short, Width = 120 };
					dp.Value = defaultDate(def);
					c = dp;
				}
				else
				{
					c = new TextBox() { Text = def, Width = 220 };
				}
				c.Name = p.GetAttribute("Name").TrimStart('@');
				c.Location = new Point(170, y);
				Controls.Add(l);
				Controls.Add(c);
				fields.Add(new KeyValuePair<XmlElement, Control>(p, c));
				y += 28;
			}
			ClientSize = new Size(ClientSize.Width, y + 50);
		}

		private static DateTime defaultDate(string def)
		{
			DateTime today = DateTime.Today;
			switch (def)
			{
				case "MonthStart": return new DateTime(today.Year, today.Month, 1);
				case "YearStart": return new DateTime(today.Year, 1, 1);
				case "":
				case "Today": return today;
			}
			DateTime d;
			return DateTime.TryParseExact(def, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : today;
		}
	}
}
