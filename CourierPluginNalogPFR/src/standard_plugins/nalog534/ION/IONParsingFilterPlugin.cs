/*
 * Limits the import dialog to XML files whose header carries the ION request KND, and supplies the
 * INN, document date and year columns for each file. parse resets the column values and records
 * the path. getHeaderInfo then reads the XML header once per path and caches it, so parse and
 * isContentSuitable share one read of the same file.
 */
using System;
using System.IO;
using Courier.NET.engine;
using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
	/// <summary>
	/// Фильтр файлов запросов ИОН (КНД 1166101) диалога импорта. Наследники уточняют версию формата.
	/// </summary>
	public class IONParsingFilterPlugin : DefaultFileParsingFilter
	{
		public const string ION_REQUEST_KND = "1166101";

		private MNSXmlFileHeaderInfo info;
		private string infoPath;

		/// <summary>
		/// The extension check ignores case, so "a.Xml" passes; a null path is rejected.
		/// </summary>
		private static bool isXml(string path)
		{
			return path != null && Path.GetFileName(path).ToUpper().EndsWith(".XML");
		}

		/// <summary>
		/// Заголовок XML-файла fullPath (разбирается один раз на файл)
		/// </summary>
		protected MNSXmlFileHeaderInfo getHeaderInfo()
		{
			// The cache is keyed on fullPath. infoPath is set only after parse returns, so if
			// parsing throws, the next call parses the file again.
			if (info == null || infoPath != fullPath)
			{
				info = new MNSXmlFileHeaderInfo("XDesc");
				info.parse(fullPath);
				infoPath = fullPath;
			}
			return info;
		}

		public override bool parse(string fullpath)
		{
			headers.Clear();
			fullPath = fullpath;
			// Non-XML files are still accepted but get no extra column values.
			if (!isXml(fullpath))
				return true;

			MNSXmlFileHeaderInfo hi = getHeaderInfo();
			headers.Add("ИНН НП", hi.INN);
			// A missing date, seen as DateTime.MinValue, shows as an empty cell.
			headers.Add("Дата док.", hi.DocDate == DateTime.MinValue ? "" : hi.DocDate.ToString("dd.MM.yyyy"));
			headers.Add("Год", hi.PeriodYear);
			return true;
		}

		/// <summary>
		/// Подходят только XML-файлы запросов ИОН
		/// </summary>
		public override bool isContentSuitable()
		{
			if (!isXml(fullPath) || !File.Exists(fullPath))
				return false;
			try
			{
				// Any error while reading the header counts as not suitable instead of stopping
				// the dialog.
				return getHeaderInfo().KND == ION_REQUEST_KND;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override string getFileDialogTitle()
		{
			return "Выберите файл запроса ИОН:";
		}

		public override string[] getExtraColumnNames()
		{
			// The names and their order match the keys added in parse.
			return new string[] { "ИНН НП", "Дата док.", "Год" };
		}
	}
}
