/*
 * Checks РЛН documents. The version comes from the document record, or from the content through
 * FSSRLNFilenameParser when the record is empty or "1.0". The schema is resolved from that version
 * before base validation, and in the base path the format version is read from the root element's
 * version attribute.
 */
using System;
using System.Xml;
using MelveLin.mns;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class CheckFSSLNDocPlugin : CheckFSSDocPlugin
    {
        override protected void init()
        {
            docType = "ФСС";
            code = "РЛН";
            xsdName = "rowset_2015.xsd";
            LifeSpanCode = "RLN";
        }

        public override bool check(byte[] content)
        {
            string version = document.version;
            // "1.0" is treated the same as a missing version.
            if ((version == "") || (version == "1.0")) version = FSSRLNFilenameParser.getVersion(content);
            xsdName = getXsdName(version);
            return base.check(content); 
        }

        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            string result = "";
            try
            {
                result = XmlUtil.getAttrValue(xmlDoc.DocumentElement, "version");
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не смогли извлечь версию формата: " + ex.Message);
            }
            RennefenLogger.infoDevMode("Версия формата РЛН: " + result);
            return result;
        }
    }
}
