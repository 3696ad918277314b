using System;
using System.Globalization;
using System.Text;
using System.Xml;
using MelveLin.util;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents {
	/// <summary>
	/// Базовый класс для реализации чтения и разбора документов
	/// XMLной схемы 5.34.
	/// </summary>
	public partial class Document534Base {

		/// <summary>
		/// Уникальный идентификатор файла.
		/// </summary>
		public string idFile;

		/// <summary>
		/// Код формата файла. Используется только этот формат XMLных файлов.
		/// </summary>
		protected string formatVersion = "5.01";

		/// <summary>
		/// Кодировка, в которой ожидаются файлы этого формата и которая используется
		/// при их генерации.
		/// </summary>
		protected string encoding = "Windows-1251";

		/// <summary>
		/// Версия программного обеспечения, которая использовалась при создании файла.
		/// </summary>
		public string softwareVersion;

		/// <summary>
		/// Код документа по КНД. Записывается в атрибут КНД элемента Документ,
		/// вложенного в корневой элемент Файл.
		/// </summary>
		public string knd;

		/// <summary>
		/// Xml-документ, с которым идет работа в рамках представителя
		/// семейства документов 5.34.
		/// </summary>
		protected XmlDocument xml;

		/// <summary>
		/// Дата документа (атрибут ДатаДок узла Документ), по умолчанию - дата создания объекта.
		/// </summary>
		public DateTime DocDate = DateTime.Now;
		
		//---------------------------------------------------------------
		// block: XmlDocument
		//---------------------------------------------------------------

		/// <summary>
		/// Генерация xml-файла определенной структуры.
		/// </summary>
		/// <returns></returns>
		/// <remarks>2008.09.01</remarks>
		public virtual XmlDocument generateXml()
		{
			// Each call builds a new document and replaces the stored one, so an earlier returned
			// XmlDocument is no longer the one this object holds.
			xml = new XmlDocument();
			fillRootNode();

			XmlElement rootFileNode = xml.CreateElement("Файл");
			XmlUtil.setAttrValue(rootFileNode, "ИдФайл", idFile);
			XmlUtil.setAttrValue(rootFileNode, "ВерсФорм", formatVersion);
			// The program version comes from the running engine, not from the softwareVersion
			// field, so a value read by parse is not written back out.
			XmlUtil.setAttrValue(rootFileNode, "ВерсПрог", GenericArmEngine.ProductVersion);
			xml.AppendChild(rootFileNode);

			// The Документ node is attached before fillDocumentNode runs, so subclasses fill a
			// node that already sits under Файл and can reach the owning document.
			XmlElement docNode = xml.CreateElement("Документ");
			XmlUtil.setAttrValue(docNode, "КНД", knd);
			rootFileNode.AppendChild(docNode);

			fillDocumentNode(docNode);
			return xml;
		}

		/// <summary>
		/// Заполнение узла документа.
		/// </summary>
		/// <param name="docNode"></param>
		/// <remarks>2008.09.01</remarks>
		protected virtual void fillDocumentNode(XmlElement docNode)
		{}

		/// <summary>
		/// Подготовка атрибутов корневого узла (например, ИдФайл) перед генерацией.
		/// </summary>
		protected virtual void fillRootNode()
		{}

		/// <summary>
		/// Последний сгенерированный или разобранный xml-документ.
		/// </summary>
		public XmlDocument getXmlDocument()
		{
			return xml;
		}

		/// <summary>
		/// Содержимое xml-документа в кодировке формата.
		/// </summary>
		public byte[] getXmlContent()
		{
			return XmlUtil.getXmlByteArray(xml, Encoding.GetEncoding(encoding), false, " ");
		}

		public void parse(byte[] content)
		{
			parse(XmlUtil.loadFromBytes(content));
		}

		public void parse(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			parse(doc);
		}

		/// <summary>
		/// Парсинг xml-документа.
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <remarks>2008.09.01</remarks>
		public void parse(XmlDocument xmlDoc)
		{
			// Both nodes are located by absolute path, so the root element must be named Файл with
			// a direct Документ child.
			XmlNode rootFileNode = xmlDoc.SelectSingleNode( "/Файл" );
			XmlNode docNode = xmlDoc.SelectSingleNode( "/Файл/Документ" );
			xml = xmlDoc;

			idFile = XmlUtil.getAttrValue(rootFileNode, "ИдФайл");
			// Parsing overwrites formatVersion, so a later generateXml on the same object writes
			// the version that was read rather than the default.
			formatVersion = XmlUtil.getAttrValue(rootFileNode, "ВерсФорм");
			softwareVersion = XmlUtil.getAttrValue(rootFileNode, "ВерсПрог");
			knd = XmlUtil.getAttrValue(docNode, "КНД");
			DateTime docDate;
			if (DateTime.TryParseExact(XmlUtil.getAttrValue(docNode, "ДатаДок"), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out docDate))
				DocDate = docDate;

			// Subclasses read their own fields only after the common attributes are set.
			parseDocNode(docNode);
		}

		/// <summary>
		/// Разбор узла документа.
		/// </summary>
		/// <param name="docNode"></param>
		/// <remarks>2008.09.01</remarks>
		protected virtual void parseDocNode(XmlNode docNode)
		{}
	}
}
