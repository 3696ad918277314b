/*
 * Imports a single statistical report XML file. parseInputFile limits the file size, parses the
 * file name into report attributes such as OKUD, period and OKPO, and reads the bytes. checkFormat
 * compares the year and OKPO in the name with those inside the XML and keeps the OKPO found;
 * chooseDefaultRecipient then uses it to look up the receiving TOGS through the respondent's
 * routes. generateXmlContent writes the parsed attributes and the recipient's TOGS code into the
 * document node, and the internal file name gets a timestamp and GUID suffix when it has none.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using System.Windows.Forms;
using System.IO;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using System.Xml;
using System.Text.RegularExpressions;
using System.Linq;
using MelveLin;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
	[CourierDocPlugin]
	public class RSImportReportDocPlugin : RSImportDocPlugin {

		/// <summary>
		/// Set by parseInputFile and read by checkFormat, generateDescription and
		/// generateXmlContent, so these work only after parsing.
		/// </summary>
		protected RSReportFilenameParser parser = null;
		/// <summary>
		/// OKPO taken from the file content by checkFormat; chooseDefaultRecipient reads it
		/// afterwards to find the route.
		/// </summary>
		private string okpo;

		protected override void init() {
			docType = RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат";
		}

		public override bool isMultiFile() {
			return false;
		}

		/// <summary>
		/// setDocType puts the OKUD and IDF from the file name in place of code and version. The
		/// report number is set to "1", and TOGS is the selected recipient's code.
		/// </summary>
		protected override XmlDocument generateXmlContent() {
			XmlDocument xml = document.generateXmlHeaders();
			XmlNode DocNode = document.getDocumentXmlNode(xml);

			XmlUtil.setAttrValue(DocNode, "Источник", "IMPORTED");
			document.setDocType(document.docType, parser.OKUD, parser.IDF);
			XmlUtil.setAttrValue(DocNode, "ГодОтч", parser.perYear);
			XmlUtil.setAttrValue(DocNode, "ТипПериода", parser.perType);
			XmlUtil.setAttrValue(DocNode, "ИДП", parser.IDP);
			XmlUtil.setAttrValue(DocNode, "НомерПериода", parser.perNum);
			XmlUtil.setAttrValue(DocNode, "НомерОтч", "1");
			XmlUtil.setAttrValue(DocNode, "ВидОтч", "статистический");
			XmlUtil.setAttrValue(DocNode, "ТОГС", recipient.code);
			return xml;
		}


		/// <summary>
		/// The directory and extension are stripped and "__" is collapsed before splitting on '_'.
		/// For "0601234_1_2_12345678_2023.xml" the five parts are matched against the first five
		/// mask parts. With six or more parts the sixth must be 1 to 4 digits, and later parts are
		/// not checked; fewer than five parts fail at once.
		/// </summary>
		private void checkFileNameFormat(String filename) {
			//XXXXXXX_YYY_ZZZ_UUUUU_VVV(V)_WWW.xml
			String ex = "неккорректный формат имени файла";
			filename = filename.Replace("__", "_");
			filename = filename.Split(Path.DirectorySeparatorChar).Last();
			filename = filename.Substring(0, filename.IndexOf('.'));
			string[] bits = filename.Split('_');
			string[] maskBits = "\\d{7}_\\d{1,3}_\\d{1,3}_\\d{1,14}_\\d{4}_\\d{1,4}".Split('_');
			if (bits.Length < 5) throw new RegularExceptionWithMessage(ex, "WARN");
			if (bits.Length < 6) {//без IDP
				Regex r1 = new Regex("^(" + String.Join("_", maskBits.Take<string>(5)) + ")$");
				Match m1 = r1.Match(String.Join("_", bits.Take<string>(5)));
				if (!m1.Success) throw new RegularExceptionWithMessage("в имени импортируемого файла присутствуют недопустимые символы. Исправьте ошибку и повторите процедуру импорта.", "WARN");
			} else {
				Regex r2 = new Regex("^(" + String.Join("_", maskBits.Take<string>(6)) + ")$");
				Match m2 = r2.Match(String.Join("_", bits.Take<string>(6)));
				if (!m2.Success) throw new RegularExceptionWithMessage("в имени импортируемого файла присутствуют недопустимые символы. Исправьте ошибку и повторите процедуру импорта.", "WARN");
			}
		}

		/// <summary>
		/// Needs parser from parseInputFile. The root's year attribute must equal the year from the
		/// name, compared as strings. OKPO is looked up first through the reference entries for the
		/// parser code and then through the old tag list.
		/// </summary>
		protected override void checkFormat(string filename, byte[] content) {
			XmlDocument xml = new XmlDocument();
			xml.Load(new MemoryStream(content));
			XmlNode DocNode = xml.DocumentElement;
			// Сравниваем те данные, которые взяли из имени файла, с выходными данными из внутренностей файла, буде они будут присутствовать на текущий момент в составе файла отчетности
			string year = XmlUtil.getAttrValue(DocNode, "year");
			if (year != parser.perYear)
				throw new RegularExceptionWithMessage("Год периода " + parser.perYear + " в имени файла не соответствует году " + year + " внутри!", "WARN");
			string period = XmlUtil.getAttrValue(DocNode, "period");
			
			okpo = "";
			var rsItems = CURefHelper.getRSItemsByCode(parser.code); 
			RennefenLogger.infoDevMode("Найдено записей по коду " + parser.code + ": " + rsItems.Count);
			if (rsItems.Count > 0) {
				foreach (var rsItem in rsItems) {
					string okpoTagName = rsItem.okpoName;
					// Each reference entry names an item whose value holds the OKPO; the loop
					// stops at the first entry that yields a non-empty value.
					okpo = getTagValue(xml, rsItem.okpoName);	
					RennefenLogger.infoDevMode("Для " + okpoTagName + " найдено ОКПО в файле " + okpo);
					if (!String.IsNullOrEmpty(okpo)) {
						break;
					}
				}
			}
			
			if (String.IsNullOrEmpty(okpo)) { // не нашли - будем искать по-старому
				RennefenLogger.infoDevMode("Свалились в старый справочник...");
				okpo = getOKPOFromOldReference(xml, okpo);
			}
			if (String.IsNullOrEmpty(okpo))
				throw new RegularExceptionWithMessage("Не удалось обнаружить ОКПО внутри документа (возможно, отсутствует или неверно назван тэг/атрибут?)", "WARN");
			long okpol;
			if (!long.TryParse(okpo, out okpol))
				throw new RegularExceptionWithMessage("ОКПО внутри документа " + okpo + " не является числом.", "WARN");
			long parserokpol;
			if (!long.TryParse(parser.OKPO, out parserokpol))
				throw new RegularExceptionWithMessage("ОКПО в имени файла " + parser.OKPO + " не является числом.", "WARN");

			// Both values have already been parsed as long, and they match if equal as strings or
			// as numbers, so "0012345678" and "12345678" pass. In representative mode a mismatch
			// is allowed.
			if (!isUPMode() && okpo != parser.OKPO && !(okpol == parserokpol))
				throw new RegularExceptionWithMessage("ОКПО " + parser.OKPO + " в имени файла не соответствует ОКПО " + okpo + " внутри!", "WARN");
		}

		private bool isUPMode() {
			return CourierAbonentRespondent.isAccRepresantative(CourierEngine.Instance.LocalOrganization);
		}

		private static string getOKPOFromOldReference(XmlDocument xml, string okpo) {
			Dictionary<string, int> tags = new Dictionary<string, int>();
			using (FileStream file = File.Open(Application.StartupPath + "/ref/okpoTags.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				using (StreamReader sr = new StreamReader(file, System.Text.Encoding.GetEncoding(1251))) {
					String line = sr.ReadLine();
					int i = 1;
					while (line != null) {
						tags.Add(line, i); //add file line to list
						i++;
						line = sr.ReadLine();
					}
				}
			}
			int tagnumber = 100;
			foreach (XmlNode n in xml.GetElementsByTagName("item")) {
				string name = XmlUtil.getAttrValue(n, "name");
				if (tags.ContainsKey(name)) {
					int curPos = tags[name];
					if (curPos < tagnumber) {
						okpo = XmlUtil.getAttrValue(n, "value"); // нашли в файле
						tagnumber = curPos;
					}
				}
			}

			return okpo;
		}

		protected virtual string getTOGSCodeByOKPO(string okpo) {
			CourierAbonentRespondent respondent = CourierEngine.Instance.LocalOrganization as CourierAbonentRespondent;
			return respondent.GetTOGSCodeByOKPO(okpo);
		}

		/// <summary>
		/// import calls this after checkFormat, so okpo is already set. A missing route, or a route
		/// to a TOGS not in rcpts, only warns and leaves the choice to the user in the dialog.
		/// </summary>
		protected override void chooseDefaultRecipient(ComboBox combo) {
			// ниже попытка вычислить ТО ГС получателя по файлу - и ее надо сделать ДО показа формы
			string rc = getTOGSCodeByOKPO(okpo);
			if (String.IsNullOrEmpty(rc)) {
				CourierGUI.Instance.showWarningMessage("В списке маршрутов отсутствует ОКПО " + okpo + ", " +
					"Вам необходимо выбрать ТОГС-получатель вручную, а также добавить соответствующий маршрут в настройки организации, чтобы в следующий раз ТОГС выбирался автоматически.");
			} else {
				if (!chooseRcptByTOGS(combo, rc))
					CourierGUI.Instance.showWarningMessage("Указанный в маршрутах для ОКПО " + okpo
						+ " ТОГС " + rc + " не обнаружен. Возможно, маршрут указан неверно или не обновлен справочник ТОГСов.\r\nВыберите ТОГС вручную или отмените импорт.");
			}
		}

		/// <summary>
		/// Returns the attrValue attribute of the first tagName element whose attrName attribute
		/// equals name, or "" when none matches.
		/// </summary>
		protected string getTagValue(XmlDocument xml, string name, 
				string tagName = "item", string attrName="name", string attrValue="value") {
			foreach (XmlNode node in xml.GetElementsByTagName(tagName)) {
				if (name == XmlUtil.getAttrValue(node, attrName)) return XmlUtil.getAttrValue(node, attrValue); // нашли в файле
			}
			return "";
		}
		
		protected override void parseInputFile(string filename) {
			FileInfo fi = new FileInfo(filename);
			// Files of zero length or over 500 * 1024 bytes are refused before the name is parsed.
			if (fi.Length == 0 || fi.Length > 500 * 1024)
			{
				throw new RegularExceptionWithMessage("Файл не может быть нулевой длины, а также быть больше 524288 байт!", "WARN");
			}

			parser = new RSReportFilenameParser(filename, false); // без IDP от респондентов принимаем файлы
			content = File.ReadAllBytes(filename);
		}

		public override Type getFileParsingFilterType() {
			RSParsingFilterPlugin filter = new RSParsingFilterPlugin ();
			return filter.GetType();
		}
		
		/// <summary>
		/// In representative mode any file of the right name shape is offered; otherwise the mask
		/// embeds the organisation code with its leading zeros stripped. When the code is longer
		/// than 8 characters, only the part of its first 8 characters left after the zeros is kept.
		/// For example, "0012345678" becomes "12345678" and then "123456", giving
		/// "*_*_*_*123456*_*.xml". A code that does not parse as a number is used as is.
		/// </summary>
		public override string getFileDialogFilter() {
			if (isUPMode())
				return "Файлы Росстата|???????_???_???_*_*.xml";
			else {
				string eng = engine.LocalOrganization.code;
				try {
					eng = long.Parse(eng).ToString();
				} catch {}
				var mask = engine.LocalOrganization.code.Length > 8 ? eng.Substring(0, 8 - (engine.LocalOrganization.code.Length - eng.Length)) : eng; 
				RennefenLogger.info("Росстат, ОКПО организации: " + engine.LocalOrganization.code);
				RennefenLogger.info("Росстат, для маски файла берем: " + mask);
				return "Файлы Росстата|*_*_*_*" + mask + "*_*.xml";
			}
		}

		protected override string generateDescription() {
			return RosstatHelper.getReadableFormNameByOKUD(parser.OKUD, parser.IDF) + " за период "
				+ parser.perNum + " " + parser.perType + " " + parser.perYear + "г.";
		}

		/// <summary>
		/// A name without "__" gets "__", the current time as yyyyMMddHHmm, "_" and a dashless GUID
		/// before the extension, so "a.xml" becomes "a__&lt;yyyyMMddHHmm&gt;_&lt;guid&gt;.xml".
		/// Names already containing "__" are kept.
		/// </summary>
		protected override string generateInternalFileName(string filename) {
			string res = Path.GetFileName(filename);
			if (!res.Contains("__")) { // нужно добавить/Привести в порядок слэш и дату!
				string shortName = Path.GetFileNameWithoutExtension(res);
				string ext = Path.GetExtension(res);
				res = shortName + "__" + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + TextUtils.getGUIDNoDashes() + ext;
			}
			return res;
		}
	}
}
