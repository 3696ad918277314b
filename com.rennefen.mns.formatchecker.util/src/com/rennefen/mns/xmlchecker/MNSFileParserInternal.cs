using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using com.rennefen.mns.formatchecker.intf;

namespace com.rennefen.mns.xmlchecker
{
	/// <summary>
	/// Checks FNS XML files against the XSD of their format. The format-description folder holds
	/// the schemas and an index "XDesc.xml":
	/// &lt;formats&gt;&lt;format knd="1151001" version="5.08" schema="NO_NDS_1_151_001_05_08.xsd"
	/// from="20240101" to="" /&gt;&lt;/formats&gt;. The format of a file is found by the КНД and
	/// ВерсФорм of its header.
	/// </summary>
	public class MNSFileParserInternal
	{
		public const string INDEX_FILE = "XDesc.xml";
		public const string NOERROR = "NOERROR";
		public const int ERRORS_LIMIT = 100;

		protected class FormatDesc
		{
			public string Knd;
			public string Version;
			public string Schema;
			public string From;
			public string To;
		}

		protected readonly string xDescFolder;
		protected List<FormatDesc> formats;
		protected readonly Dictionary<string, XmlSchemaSet> schemaCache = new Dictionary<string, XmlSchemaSet>();
		protected SimpleFormatCheckLogger logger = new SimpleFormatCheckLogger();
		protected string lastSchemaFileName;

		public MNSFileParserInternal(string xDescFolder)
		{
			this.xDescFolder = resolveFolder(xDescFolder);
		}

		/// <summary>
		/// A relative folder is looked up in the current directory, then beside the program.
		/// </summary>
		protected static string resolveFolder(string folder)
		{
			folder = folder.Replace('\\', Path.DirectorySeparatorChar);
			if (Path.IsPathRooted(folder) || Directory.Exists(folder))
				return Path.GetFullPath(folder);
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
		}

		public string getXDescFolder()
		{
			return xDescFolder;
		}

		public SimpleFormatCheckLogger getLogger()
		{
			return logger;
		}

		public MNSXMLFileParser createParser()
		{
			return new MNSXMLFileParser();
		}

		/// <summary>
		/// Full path of the schema used by the last check, or null when none was found.
		/// </summary>
		public string getLastSchemaFileName()
		{
			return lastSchemaFileName;
		}

		protected List<FormatDesc> getFormats()
		{
			if (formats != null) return formats;
			List<FormatDesc> list = new List<FormatDesc>();
			string index = Path.Combine(xDescFolder, INDEX_FILE);
			if (!File.Exists(index))
				throw new Exception("Не найдено описание форматов " + index);
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.Load(index);
			foreach (XmlElement e in xml.DocumentElement.GetElementsByTagName("format"))
			{
				list.Add(new FormatDesc
				{
					Knd = e.GetAttribute("knd"),
					Version = e.GetAttribute("version"),
					Schema = e.GetAttribute("schema"),
					From = e.GetAttribute("from"),
					To = e.GetAttribute("to")
				});
			}
			formats = list;
			return formats;
		}

		/// <summary>
		/// Schema file name for the КНД and format version, or null when the format is unknown.
		/// </summary>
		public string getSchemaName(string knd, string ver)
		{
			foreach (FormatDesc f in getFormats())
			{
				if (f.Knd == knd && f.Version == ver)
					return f.Schema;
			}
			return null;
		}

		/// <summary>
		/// Format versions of the КНД whose period of use (yyyyMMdd, bounds included) holds the
		/// period end. Corrections are filed in the format of their period, so corrNum does not
		/// narrow the list.
		/// </summary>
		public java.util.List findSuitableFormatVersionsForPeriod(string knd, string periodEnd, int corrNum)
		{
			java.util.ArrayList result = new java.util.ArrayList();
			foreach (FormatDesc f in getFormats())
			{
				if (f.Knd != knd) continue;
				if (!string.IsNullOrEmpty(f.From) && string.CompareOrdinal(periodEnd, f.From) < 0) continue;
				if (!string.IsNullOrEmpty(f.To) && string.CompareOrdinal(periodEnd, f.To) > 0) continue;
				result.add(f.Version);
			}
			return result;
		}

		public IMNSFormatError[] checkMNSFile(string file)
		{
			return checkXMLFile(createParser(), file, File.ReadAllBytes(file));
		}

		public IMNSFormatError[] checkMNSFile(byte[] content)
		{
			return checkXMLFile(createParser(), "", content);
		}

		/// <summary>
		/// Finds the format by the file's header and checks the file against its schema.
		/// </summary>
		public IMNSFormatError[] checkXMLFile(MNSXMLFileParser parser, string file, byte[] content)
		{
			logger.clear();
			lastSchemaFileName = null;
			if (content == null)
				content = File.ReadAllBytes(file);
			MNSXMLHeaderReader header = new MNSXMLHeaderReader();
			header.Shallow = true;
			try
			{
				header.read(content);
			}
			catch (XmlException e)
			{
				return new IMNSFormatError[] { new MNSFormatError(Path.GetFileName(file), "XML", "Файл не является корректным XML-документом: " + e.Message, e.LineNumber, e.LinePosition, false) };
			}
			string knd = header.getKND();
			string ver = header.getFormatVersion();
			logger.diag("КНД " + knd + ", ВерсФорм " + ver);
			string schema = getSchemaName(knd, ver);
			if (schema == null)
			{
				return new IMNSFormatError[] { new MNSFormatError(Path.GetFileName(file), "FORMAT", "Формат не поддерживается: КНД " + knd + ", версия формата " + ver, 0) };
			}
			return check(parser, file, content, schema);
		}

		/// <summary>
		/// Checks against the given schema (a name in the format folder or a full path), whatever
		/// the file's header says.
		/// </summary>
		public IMNSFormatError[] checkXMLFile(string file, byte[] content, string xsd)
		{
			logger.clear();
			lastSchemaFileName = null;
			return check(createParser(), file, content, xsd);
		}

		protected IMNSFormatError[] check(MNSXMLFileParser parser, string file, byte[] content, string schema)
		{
			string schemaPath = Path.IsPathRooted(schema) ? schema : Path.Combine(xDescFolder, schema.Replace('\\', Path.DirectorySeparatorChar));
			if (!File.Exists(schemaPath))
				return new IMNSFormatError[] { new MNSFormatError(Path.GetFileName(file), "FORMAT", "Не найдена XSD-схема " + schemaPath, 0) };
			lastSchemaFileName = schemaPath;
			logger.diag("Схема " + schemaPath);

			string docName = Path.GetFileName(file ?? "");
			List<IMNSFormatError> errors = new List<IMNSFormatError>();
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			settings.Schemas = getSchemaSet(schemaPath);
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
			settings.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
			{
				if (errors.Count >= ERRORS_LIMIT) return;
				errors.Add(new MNSFormatError(docName, e.Severity == XmlSeverityType.Error ? "XSD" : "XSDW", e.Message,
					e.Exception != null ? e.Exception.LineNumber : 0, e.Exception != null ? e.Exception.LinePosition : 0,
					e.Severity == XmlSeverityType.Warning));
			};
			using (MemoryStream ms = new MemoryStream(content))
			{
				parser.attach(ms);
				try
				{
					using (XmlReader reader = XmlReader.Create(ms, settings))
					{
						while (reader.Read()) { }
					}
				}
				catch (XmlException e)
				{
					errors.Add(new MNSFormatError(docName, "XML", e.Message, e.LineNumber, e.LinePosition, false));
				}
			}
			logger.diag("Ошибок: " + errors.Count);
			return errors.ToArray();
		}

		protected XmlSchemaSet getSchemaSet(string schemaPath)
		{
			lock (schemaCache)
			{
				XmlSchemaSet set;
				if (schemaCache.TryGetValue(schemaPath, out set))
					return set;
				set = new XmlSchemaSet();
				set.XmlResolver = new XmlUrlResolver();
				using (XmlReader r = XmlReader.Create(schemaPath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
				{
					set.Add(null, r);
				}
				set.Compile();
				schemaCache[schemaPath] = set;
				return set;
			}
		}
	}
}
