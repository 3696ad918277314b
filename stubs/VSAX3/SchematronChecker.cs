// Stand-in for the FNS Schematron validator (VSAX3, a Windows DLL no registry serves): checks the
// Schematron assertions (sch:assert / usch:assert with a "test" XPath) that an XSD carries in the
// xs:appinfo of an element, against every element of that name in the file.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace VSAX3
{
	public struct ErrorsStruct
	{
		public string IdDocNaim;
		public string ErrorCode;
		public string ErrorText;
		public string Value;
		public string XPath;
	}

	internal static class SchematronChecker
	{
		public static List<ErrorsStruct> Check(XmlDocument doc, IEnumerable<string> schemaFiles, string docName, int limit)
		{
			List<ErrorsStruct> errors = new List<ErrorsStruct>();
			foreach (string schemaFile in schemaFiles)
			{
				XmlDocument xsd = new XmlDocument();
				xsd.XmlResolver = null;
				xsd.Load(schemaFile);
				foreach (XmlElement assert in selectAsserts(xsd))
				{
					XmlElement element = enclosingElement(assert);
					if (element == null) continue;
					string name = element.GetAttribute("name");
					string test = assert.GetAttribute("test");
					foreach (XmlNode node in doc.GetElementsByTagName(name))
					{
						XPathNavigator nav = node.CreateNavigator();
						object res = nav.Evaluate(test);
						bool ok = res is bool ? (bool)res : res is double ? (double)res != 0 : res is string ? ((string)res).Length > 0 : ((XPathNodeIterator)res).Count > 0;
						if (ok) continue;
						errors.Add(new ErrorsStruct
						{
							IdDocNaim = docName,
							ErrorCode = assert.HasAttribute("id") ? assert.GetAttribute("id") : "SCH",
							ErrorText = assert.InnerText.Trim(),
							Value = node.OuterXml.Length > 200 ? node.OuterXml.Substring(0, 200) : node.OuterXml,
							XPath = pathOf(node)
						});
						if (errors.Count >= limit) return errors;
					}
				}
			}
			return errors;
		}

		private static IEnumerable<XmlElement> selectAsserts(XmlDocument xsd)
		{
			// Only assert elements are taken. A Schematron report element, which reports when its
			// test is true, never gives an error in this stub.
			foreach (XmlNode n in xsd.GetElementsByTagName("*"))
				if (n.LocalName == "assert" && n.NamespaceURI != XmlSchema.Namespace && ((XmlElement)n).HasAttribute("test"))
					yield return (XmlElement)n;
		}

		private static XmlElement enclosingElement(XmlNode n)
		{
			for (XmlNode p = n.ParentNode; p != null; p = p.ParentNode)
				if (p.LocalName == "element" && p.NamespaceURI == XmlSchema.Namespace)
					return (XmlElement)p;
			return null;
		}

		private static string pathOf(XmlNode node)
		{
			string path = "";
			for (XmlNode n = node; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
				path = "/" + n.LocalName + path;
			return path;
		}

		public static List<string> SchemaFiles(XmlSchemaSet set)
		{
			List<string> res = new List<string>();
			foreach (XmlSchema s in set.Schemas())
				if (!string.IsNullOrEmpty(s.SourceUri))
					res.Add(new Uri(s.SourceUri).LocalPath);
			return res;
		}

		public static XmlDocument Load(System.IO.Stream s)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(s);
			return doc;
		}
	}

	public enum EVsaxValidateType { vvtStandard }

	public interface IVsaxErrorHandler
	{
		IList<ErrorsStruct> Errors { get; }
	}

	internal class ErrorHandlerImpl : IVsaxErrorHandler
	{
		public IList<ErrorsStruct> Errors { get; set; }
	}

	public class SnpXmlValidatingReader
	{
		public EVsaxValidateType ValidatingType { get; set; }
		public int ErrorCounter { get; set; } = 100;
		public IVsaxErrorHandler ErrorHandler { get; private set; }

		public void Validate(System.IO.Stream stream, string fileName, XmlSchemaSet schemas)
		{
			ErrorHandler = new ErrorHandlerImpl { Errors = SchematronChecker.Check(SchematronChecker.Load(stream), SchematronChecker.SchemaFiles(schemas), fileName, ErrorCounter) };
		}

		public void Close() { }
	}
}

namespace Snp.VSAX3.Contract.Xml.Schema
{
	public enum EValidateType { vttStandard }

	public interface IVResult
	{
		System.Collections.Generic.IList<Schematron.Extensions.IVError> Errors { get; }
	}
}

namespace Snp.VSAX3.Contract.Xml.Schema.Schematron.Extensions
{
	public interface IVError
	{
		string IdDocName { get; }
		string ErrorCode { get; }
		string Message { get; }
		string Value { get; }
		string XPath { get; }
	}
}

namespace Snp.VSAX3.BF.Xml.Schema.Schematron.Extensions
{
	using System.Collections.Generic;
	using Snp.VSAX3.Contract.Xml.Schema;
	using Snp.VSAX3.Contract.Xml.Schema.Schematron.Extensions;

	public class SnpXmlValidatorSettings
	{
		public EValidateType ValidatingType { get; set; }
		public int ErrorsLimit { get; set; } = 100;
		public System.Xml.XmlReaderSettings Settings { get; set; }
	}

	internal class VError : IVError
	{
		public string IdDocName { get; set; }
		public string ErrorCode { get; set; }
		public string Message { get; set; }
		public string Value { get; set; }
		public string XPath { get; set; }
	}

	internal class VResult : IVResult
	{
		public IList<IVError> Errors { get; set; }
	}

	public class SnpXmlValidator
	{
		private readonly SnpXmlValidatorSettings settings;

		public SnpXmlValidator(SnpXmlValidatorSettings settings)
		{
			this.settings = settings;
		}

		public IVResult Validate(System.Uri file)
		{
			List<IVError> errors = new List<IVError>();
			using (System.IO.FileStream fs = System.IO.File.OpenRead(file.LocalPath))
			{
				foreach (global::VSAX3.ErrorsStruct e in global::VSAX3.SchematronChecker.Check(global::VSAX3.SchematronChecker.Load(fs),
					global::VSAX3.SchematronChecker.SchemaFiles(settings.Settings.Schemas), System.IO.Path.GetFileName(file.LocalPath), settings.ErrorsLimit))
					errors.Add(new VError { IdDocName = e.IdDocNaim, ErrorCode = e.ErrorCode, Message = e.ErrorText, Value = e.Value, XPath = e.XPath });
			}
			return new VResult { Errors = errors };
		}
	}
}
