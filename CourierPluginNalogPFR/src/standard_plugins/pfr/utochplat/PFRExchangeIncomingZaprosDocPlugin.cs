using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
    /**
     * Необрабатываемый плагин обработки входящих сообщений для ПД.ЗАПРОС. Предназначен для получения ответа на запрос 509-го документа.
     * Если ПФР возвращает подтверждение, то нужно выводить msgbox о положительном результате
     * Если возвращает отказ - то msgbox с причиной отказа
     * substandard_plugins тоже не нужно помечать как отвечающие за обработанные docType, т.к. эти документы не имеют своих обрабатываемых плагинов (processors). 
    */
    public class PFRExchangeIncomingZaprosDocPlugin : ExchangePfrZaprosPlugin
    {
        protected override void init()
        {
            base.init();
            // The answer counts as positive unless the parsed reply says otherwise.
            isMsgPositive = true;
            code = "ответ";
            mainDocType = "ответ";

        }

        protected override void processMainDoc(UniFormDocument uniDoc)
        {
            base.processMainDoc(uniDoc);
            // Only the main answer document is checked for the accepted flag.
            if (uniDoc.DocType == "ответ")
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the loader from fetching external entities named in the
                // incoming XML.
                doc.XmlResolver = null;
                doc.Load(new MemoryStream(uniDoc.DocContent));
                XmlNode res = doc.SelectSingleNode("ответ/запросОбработанУспешно");
                // A missing flag node keeps the answer positive; any value other than "true", in
                // any case, marks it refused.
                if (res != null && res.InnerText.ToLower() != "true")
                {
                    isMsgPositive = false;
                }
            }
        }
    }

}
