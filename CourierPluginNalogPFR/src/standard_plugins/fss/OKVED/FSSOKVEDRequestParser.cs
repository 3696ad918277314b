/*
 * Reads an ОКВЭД confirmation request XML file and exposes four values from it: the regNumFund,
 * INN, year and codeOKVED2 texts. Element names are matched in any namespace.
 */
using MelveLin.util;
using System;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    public class FSSOKVEDRequestParser
    {
        public string RegNum { get; set; }

        public string INN { get; set; }

        public string Year { get; set; }

        public string OKVED { get; set; }

        /// <summary>
        /// Throws if the file has no OKVEDConfirmationRequest element; otherwise fills all four
        /// properties in one pass.
        /// </summary>
        public virtual void parse(string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filename);
            XmlNodeList listDeclRoot = xmlDoc.GetElementsByTagName("OKVEDConfirmationRequest", "*");
            if (listDeclRoot.Count == 0) throw new Exception("Не обнаружен главный тэг OKVEDConfirmationRequest");
            // Values are read from the whole document, not only from inside the root element that
            // was found.
            RegNum = XmlUtil.getNodeInnerText(xmlDoc, "regNumFund", "*");
            INN = XmlUtil.getNodeInnerText(xmlDoc, "INN", "*");
            Year = XmlUtil.getNodeInnerText(xmlDoc, "year", "*");
            OKVED = XmlUtil.getNodeInnerText(xmlDoc, "codeOKVED2", "*");
        }
    }
}
