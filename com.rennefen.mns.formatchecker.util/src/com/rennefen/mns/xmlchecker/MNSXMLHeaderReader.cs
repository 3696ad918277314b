using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace com.rennefen.mns.xmlchecker
{
	/// <summary>
	/// Reads the header of an FNS XML file: the attributes of the root element "Файл", of its
	/// "Документ" element and of the elements that describe the payer and the signer. Values are
	/// kept as "Element@Attr" (path from "Документ" for nested ones, e.g. "СвНП/НПЮЛ@ИННЮЛ").
	/// </summary>
	public class MNSXMLHeaderReader
	{
		public const string ROOT_TAG = "Файл";
		public const string DOC_TAG = "Документ";

		protected Dictionary<string, string> values = new Dictionary<string, string>();

		public string RootTag { get; protected set; }

		/// <summary>
		/// With shallow reading only the root and "Документ" attributes are read.
		/// </summary>
		public bool Shallow { get; set; }

		public MNSXMLHeaderReader()
		{
		}

		public MNSXMLHeaderReader(byte[] content)
		{
			read(content);
		}

		public void read(byte[] content)
		{
			values.Clear();
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(new MemoryStream(content), settings))
			{
				List<string> names = new List<string>();
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					int depth = reader.Depth;
					if (Shallow && depth > 1)
						break;
					// header data sits in the first levels; the tables below are not kept
					if (depth > 5)
						continue;
					while (names.Count > depth)
						names.RemoveAt(names.Count - 1);
					names.Add(reader.LocalName);
					string key;
					if (depth == 0)
					{
						RootTag = reader.LocalName;
						key = ROOT_TAG;
					}
					else
						key = string.Join("/", names.GetRange(1, names.Count - 1).ToArray());
					if (reader.MoveToFirstAttribute())
					{
						do
						{
							string attrKey = key + "@" + reader.LocalName;
							if (!values.ContainsKey(attrKey))
								values[attrKey] = reader.Value;
						} while (reader.MoveToNextAttribute());
						reader.MoveToElement();
					}
				}
			}
		}

		/// <summary>
		/// Value of "Element@Attr" from the root (e.g. "Файл@ВерсФорм", "Документ@КНД",
		/// "Документ/СвНП/НПЮЛ@ИННЮЛ"), or "" when absent.
		/// </summary>
		public string getValue(string key)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : "";
		}

		/// <summary>
		/// First value whose key ends with the given "Element@Attr" suffix, or "".
		/// </summary>
		public string findValue(string suffix)
		{
			foreach (KeyValuePair<string, string> kv in values)
			{
				if (kv.Key == suffix || kv.Key.EndsWith("/" + suffix))
					return kv.Value;
			}
			return "";
		}

		public string getIdFile() { return getValue("Файл@ИдФайл"); }

		public string getFormatVersion() { return getValue("Файл@ВерсФорм"); }

		public string getKND() { return getValue("Документ@КНД"); }

		public IDictionary<string, string> getValues() { return values; }
	}
}
