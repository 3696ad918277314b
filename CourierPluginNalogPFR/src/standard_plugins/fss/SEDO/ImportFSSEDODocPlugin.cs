using System;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
    /// <summary>
    /// Импорт готового сообщения СЭДО (ФССЭДО) из XML-файла: к документу добавляются реквизиты
    /// InteractionType и MessageType, по которым обмен отправляет его в СЭДО.
    /// </summary>
    public class ImportFSSEDODocPlugin : ImportFssDocPlugin
    {
        /// <summary>
        /// Тип взаимодействия СЭДО
        /// </summary>
        public string InteractionType { get; set; } = "2";

        /// <summary>
        /// Загруженный файл (XML)
        /// </summary>
        protected XmlDocument loadedXml;

        /// <summary>
        /// Полное имя импортируемого файла
        /// </summary>
        protected string originalFileName = "";

        /// <summary>
        /// ФИО застрахованного лица из сообщения (для описания)
        /// </summary>
        protected string fio = "";

        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            originalFileName = filename;
            if (!base.parseFile(filename, content))
                return false;
            loadedXml = new XmlDocument();
            using (MemoryStream ms = new MemoryStream(this.content))
                loadedXml.Load(ms);
            return true;
        }

        protected override string generateDescription()
        {
            string res = FSSEDOReference.getSubjectFSS(messageType);
            if (!string.IsNullOrEmpty(fio))
                res += " " + fio;
            return res;
        }

        /// <summary>
        /// Реквизиты документа: тип взаимодействия и тип сообщения (подклассы добавляют свои из loadedXml)
        /// </summary>
        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            XmlNode docNode = document.getDocumentXmlNode(xml);
            document.addXmlDocHeader(docNode, "InteractionType", InteractionType, true);
            document.addXmlDocHeader(docNode, "MessageType", messageType, true);
        }

        protected string addXmlDocHeaderFromIncomingTag(XmlDocument xmlBody, XmlNode docNode, string tagName, string tagNS = "*",
            string attrName = "", string headerName = "", Func<string, string> convert = null, bool isMainHeader = true, bool addIfEmpty = true)
        {
            return FSSEDOUtil.addXmlDocHeaderFromIncomingTag(document, xmlBody, docNode, tagName, tagNS, attrName, headerName, convert, isMainHeader, addIfEmpty);
        }
    }
}
