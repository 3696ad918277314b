// Stand-in for the fund's format-logic checker of personified reports (ПОПД СФР), the outside program
// that PfrCheckPlugin (part 004) runs as `CheckPOPD.exe -s FILE -o DIR` from its own folder. It checks
// FILE and writes its protocol into DIR: FILE's name without extension + "_УППО_<id>.html" (windows-1251,
// shown to the user) and the same name with ".xml", where every finding has its УПП:КодРезультата
// (10 - warning, 50 - error; a correct file has none). Errors also go to the error stream, one a line.
// Checks: well-formed XML; the root ЭДПФР (the fund's electronic document) or ФайлПФР (older packets);
// ЭДПФР: one report and СлужебнаяИнформация with GUID and ДатаВремя; the structure of the СЗВ-М report
// (Страхователь: РегНомер, ИНН, КПП, НаименованиеКраткое; ОтчетныйПериод: Месяц, КалендарныйГод;
// ТипФормы; СписокЗЛ/ЗЛ: НомерП_П in order, ФИО with Фамилия, СНИЛС once each); in every report the check
// digits of each СНИЛС and ИНН and, for a name PFR-700-Y-<year>-ORG-<рег.номер>-DCK-..., the registration
// number inside equal to the one in the name; ФайлПФР: ИмяФайла equal to the file's name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace StubServers.CheckPOPD
{
	public static class Program
	{
		const string WARNING = "10";
		const string ERROR = "50";
		const string NS = "urn:stub:УППО";

		class Finding
		{
			public string Code, Text, Element;
		}

		public static int Main(string[] args)
		{
			string src = null, outDir = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
				if (args[i] == "-s")
					src = args[i + 1];
				else if (args[i] == "-o")
					outDir = args[i + 1];
			if (src == null || outDir == null)
			{
				Console.Error.WriteLine("usage: CheckPOPD.exe -s FILE -o DIR");
				return 2;
			}
			if (!File.Exists(src))
			{
				Console.Error.WriteLine("Файл не найден: " + src);
				return 2;
			}
			List<Finding> found = new List<Finding>();
			check(src, found);
			Directory.CreateDirectory(outDir);
			string protocol = Path.Combine(outDir, Path.GetFileNameWithoutExtension(src) + "_УППО_" + Guid.NewGuid().ToString("N"));
			writeXml(protocol + ".xml", src, found);
			writeHtml(protocol + ".html", src, found);
			int errors = 0;
			foreach (Finding f in found)
				if (f.Code == ERROR)
				{
					errors++;
					Console.Error.WriteLine(Path.GetFileName(src) + ": " + f.Text + (f.Element == "" ? "" : " (" + f.Element + ")"));
				}
			Console.WriteLine(Path.GetFileName(src) + ": ошибок " + errors + ", предупреждений " + (found.Count - errors) + "; протокол " + protocol + ".html");
			return errors > 0 ? 1 : 0;
		}

		static void add(List<Finding> found, string code, string text, string element)
		{
			found.Add(new Finding { Code = code, Text = text, Element = element });
		}

		static void check(string src, List<Finding> found)
		{
			XmlDocument xml = new XmlDocument();
			try
			{
				xml.Load(src);
			}
			catch (XmlException ex)
			{
				add(found, ERROR, "Файл не является правильно построенным XML-документом: " + ex.Message, "");
				return;
			}
			XmlElement root = xml.DocumentElement;
			if (root.LocalName == "ЭДПФР")
				checkEdpfr(root, found);
			else if (root.LocalName == "ФайлПФР")
			{
				string name = match(root, "ИмяФайла", @"\S", true, "ФайлПФР/", found);
				if (name != null && !name.Trim().Equals(Path.GetFileName(src), StringComparison.OrdinalIgnoreCase))
					add(found, ERROR, "Имя файла " + Path.GetFileName(src) + " не совпадает с указанным в файле (" + name.Trim() + ")", "ФайлПФР/ИмяФайла");
			}
			else
			{
				add(found, ERROR, "Корневой элемент " + root.Name + " не является элементом документа СФР (ЭДПФР или ФайлПФР)", root.Name);
				return;
			}
			foreach (XmlElement e in all(root, "СНИЛС"))
				if (Regex.IsMatch(e.InnerText, @"^\d{3}-\d{3}-\d{3} \d{2}$") && !snilsOk(e.InnerText))
					add(found, ERROR, "Неверное контрольное число СНИЛС " + e.InnerText, path(e));
			foreach (XmlElement e in all(root, "ИНН"))
				if (Regex.IsMatch(e.InnerText, @"^(\d{10}|\d{12})$") && !innOk(e.InnerText))
					add(found, ERROR, "Неверное контрольное число ИНН " + e.InnerText, path(e));
			Match m = Regex.Match(Path.GetFileName(src), @"^PFR-700-Y-\d{4}-ORG-(\d{3}-\d{3}-\d{6})-DCK-\d{5}-DPT-\d{6}-DCK-\d{5}\.XML$", RegexOptions.IgnoreCase);
			List<XmlElement> regNums = all(root, "РегНомер");
			regNums.AddRange(all(root, "РегНомерПФР"));
			if (m.Success && regNums.Count > 0 && regNums[0].InnerText.Trim() != m.Groups[1].Value)
				add(found, ERROR, "Регистрационный номер страхователя в имени файла (" + m.Groups[1].Value + ") не совпадает с указанным в отчете ("
					+ regNums[0].InnerText.Trim() + ")", path(regNums[0]));
		}

		static void checkEdpfr(XmlElement root, List<Finding> found)
		{
			XmlElement report = null, service = null;
			foreach (XmlNode n in root.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null)
					continue;
				if (e.LocalName == "СлужебнаяИнформация")
					service = e;
				else if (report == null)
					report = e;
				else
					add(found, ERROR, "Документ содержит более одного отчета (" + report.LocalName + ", " + e.LocalName + ")", path(e));
			}
			if (report == null)
				add(found, ERROR, "Документ не содержит отчета", "ЭДПФР");
			if (service == null)
				add(found, ERROR, "Не заполнен обязательный элемент", "ЭДПФР/СлужебнаяИнформация");
			else
			{
				string guid = match(service, "GUID", @"^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}$", true, "ЭДПФР/СлужебнаяИнформация/", found);
				string time = match(service, "ДатаВремя", @"\S", true, "ЭДПФР/СлужебнаяИнформация/", found);
				if (time != null)
					try
					{
						XmlConvert.ToDateTime(time, XmlDateTimeSerializationMode.RoundtripKind);
					}
					catch (FormatException)
					{
						add(found, ERROR, "Значение \"" + time + "\" не является датой и временем", "ЭДПФР/СлужебнаяИнформация/ДатаВремя");
					}
			}
			if (report != null && report.LocalName == "СЗВ-М")
				checkSzvm(report, found);
		}

		static void checkSzvm(XmlElement r, List<Finding> found)
		{
			string p = "ЭДПФР/СЗВ-М/";
			XmlElement insurer = required(r, "Страхователь", p, found);
			if (insurer != null)
			{
				match(insurer, "РегНомер", @"^\d{3}-\d{3}-\d{6}$", true, p + "Страхователь/", found);
				match(insurer, "ИНН", @"^\d{10}$", true, p + "Страхователь/", found);
				match(insurer, "КПП", @"^\d{4}[0-9A-Z]{2}\d{3}$", false, p + "Страхователь/", found);
				match(insurer, "НаименованиеКраткое", @"\S", true, p + "Страхователь/", found);
			}
			XmlElement period = required(r, "ОтчетныйПериод", p, found);
			if (period != null)
			{
				match(period, "Месяц", "^(0[1-9]|1[0-2])$", true, p + "ОтчетныйПериод/", found);
				string year = match(period, "КалендарныйГод", @"^\d{4}$", true, p + "ОтчетныйПериод/", found);
				if (year != null && int.Parse(year) < 2016)
					add(found, ERROR, "Отчетный год " + year + " раньше 2016 года, с которого представляется СЗВ-М", p + "ОтчетныйПериод/КалендарныйГод");
			}
			match(r, "ТипФормы", "^(ИСХД|ДОП|ОТМН)$", true, p, found);
			XmlElement list = required(r, "СписокЗЛ", p, found);
			if (list == null)
				return;
			int n = 0;
			HashSet<string> snils = new HashSet<string>();
			foreach (XmlNode node in list.ChildNodes)
			{
				XmlElement zl = node as XmlElement;
				if (zl == null || zl.LocalName != "ЗЛ")
					continue;
				n++;
				string q = p + "СписокЗЛ/ЗЛ[" + n + "]/";
				string num = match(zl, "НомерП_П", @"^\d{1,9}$", true, q, found);
				if (num != null && int.Parse(num) != n)
					add(found, ERROR, "Номер " + num + " не совпадает с местом застрахованного лица в списке (" + n + ")", q + "НомерП_П");
				XmlElement fio = required(zl, "ФИО", q, found);
				if (fio != null)
				{
					match(fio, "Фамилия", @"\S", true, q + "ФИО/", found);
					if (child(fio, "Имя") == null)
						add(found, WARNING, "Не указано имя застрахованного лица", q + "ФИО/Имя");
				}
				string s = match(zl, "СНИЛС", @"^\d{3}-\d{3}-\d{3} \d{2}$", true, q, found);
				if (s != null && !snils.Add(s))
					add(found, ERROR, "СНИЛС " + s + " указан в списке более одного раза", q + "СНИЛС");
			}
			if (n == 0)
				add(found, ERROR, "Список застрахованных лиц пуст", p + "СписокЗЛ");
		}

		static XmlElement child(XmlElement parent, string name)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement && n.LocalName == name)
					return (XmlElement)n;
			return null;
		}

		static XmlElement required(XmlElement parent, string name, string parentPath, List<Finding> found)
		{
			XmlElement e = child(parent, name);
			if (e == null)
				add(found, ERROR, "Не заполнен обязательный элемент", parentPath + name);
			return e;
		}

		/// <summary>
		/// The text of the child element when it matches the pattern; a missing required element or
		/// a value of another form is a finding (null then)
		/// </summary>
		static string match(XmlElement parent, string name, string pattern, bool isRequired, string parentPath, List<Finding> found)
		{
			XmlElement e = child(parent, name);
			if (e == null)
			{
				if (isRequired)
					add(found, ERROR, "Не заполнен обязательный элемент", parentPath + name);
				return null;
			}
			if (!Regex.IsMatch(e.InnerText, pattern))
			{
				add(found, ERROR, "Значение \"" + e.InnerText + "\" не соответствует формату элемента", parentPath + name);
				return null;
			}
			return e.InnerText;
		}

		static List<XmlElement> all(XmlElement root, string name)
		{
			List<XmlElement> res = new List<XmlElement>();
			foreach (XmlNode n in root.SelectNodes("//*[local-name()='" + name + "']"))
				res.Add((XmlElement)n);
			return res;
		}

		static string path(XmlNode e)
		{
			string p = e.LocalName;
			for (XmlNode n = e.ParentNode; n is XmlElement; n = n.ParentNode)
				p = n.LocalName + "/" + p;
			return p;
		}

		/// <summary>
		/// СНИЛС ddd-ddd-ddd cc: the sum of the nine digits each times its place from the end, taken
		/// modulo 101 (100 gives 00); numbers up to 001-001-998 have no check
		/// </summary>
		static bool snilsOk(string snils)
		{
			string d = snils.Replace("-", "").Replace(" ", "");
			if (long.Parse(d.Substring(0, 9)) <= 1001998)
				return true;
			int sum = 0;
			for (int i = 0; i < 9; i++)
				sum += (d[i] - '0') * (9 - i);
			return sum % 101 % 100 == int.Parse(d.Substring(9));
		}

		static bool innOk(string inn)
		{
			int[] w10 = { 2, 4, 10, 3, 5, 9, 4, 6, 8 };
			int[] w11 = { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
			int[] w12 = { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
			if (inn.Length == 10)
				return digit(inn, w10) == inn[9] - '0';
			return digit(inn, w11) == inn[10] - '0' && digit(inn, w12) == inn[11] - '0';
		}

		static int digit(string s, int[] weights)
		{
			int sum = 0;
			for (int i = 0; i < weights.Length; i++)
				sum += (s[i] - '0') * weights[i];
			return sum % 11 % 10;
		}

		static string verdict(List<Finding> found)
		{
			foreach (Finding f in found)
				if (f.Code == ERROR)
					return "Файл содержит ошибки и не может быть представлен";
			return found.Count > 0 ? "Ошибок нет, есть предупреждения" : "Ошибок не обнаружено";
		}

		static void writeXml(string file, string src, List<Finding> found)
		{
			XmlWriterSettings s = new XmlWriterSettings { Encoding = Encoding.GetEncoding(1251), Indent = true };
			using (XmlWriter w = XmlWriter.Create(file, s))
			{
				w.WriteStartElement("УПП", "ПротоколПроверки", NS);
				w.WriteElementString("УПП", "ИмяФайла", NS, Path.GetFileName(src));
				w.WriteElementString("УПП", "ДатаВремяПроверки", NS, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
				w.WriteElementString("УПП", "Итог", NS, verdict(found));
				foreach (Finding f in found)
				{
					w.WriteStartElement("УПП", "Результат", NS);
					w.WriteElementString("УПП", "КодРезультата", NS, f.Code);
					w.WriteElementString("УПП", "Описание", NS, f.Text);
					w.WriteElementString("УПП", "Элемент", NS, f.Element);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
		}

		static void writeHtml(string file, string src, List<Finding> found)
		{
			StringBuilder b = new StringBuilder();
			b.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"><title>Протокол проверки ")
				.Append(esc(Path.GetFileName(src))).Append("</title></head><body>\r\n<h3>Протокол проверки файла ").Append(esc(Path.GetFileName(src)))
				.Append("</h3>\r\n<p>").Append(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")).Append(": <b>").Append(verdict(found)).Append("</b></p>\r\n");
			if (found.Count > 0)
			{
				b.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr><th>Код</th><th>Вид</th><th>Описание</th><th>Элемент</th></tr>\r\n");
				foreach (Finding f in found)
					b.Append("<tr><td>").Append(f.Code).Append("</td><td>").Append(f.Code == ERROR ? "Ошибка" : "Предупреждение").Append("</td><td>")
						.Append(esc(f.Text)).Append("</td><td>").Append(esc(f.Element)).Append("</td></tr>\r\n");
				b.Append("</table>\r\n");
			}
			b.Append("</body></html>\r\n");
			File.WriteAllText(file, b.ToString(), Encoding.GetEncoding(1251));
		}

		static string esc(string s)
		{
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}
	}
}
