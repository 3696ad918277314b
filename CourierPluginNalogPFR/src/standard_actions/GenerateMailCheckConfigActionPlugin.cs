/*
 * Builds the automatic mail-check configuration in config/AutoMailCheck.xml. First the FNS EGRN
 * exchange action runs in GENERATEAUTOCHECKXML mode, and only then is the file read into an
 * XmlDocument. That document is handed through the checkMailConfigXml property to the optional
 * Sverka plugin, and then to the Rosstat HTTP portal action when it is enabled. Each step receives
 * the document left by the previous step, so their contributions chain. The final result is
 * written back over the same file.
 */
using Courier.NET.engine;
using System.Xml;
using Courier.NET.engine.ref_categories;
using Courier.NET.standard_actions;
using MelveLin.engine;
using MelveLin.util;
using System.IO;

namespace CourierPluginNalogPFR.standard_actions
{
    [PluginAttribute]
    public class GenerateMailCheckConfigActionPlugin : IActionPluginExt
    {
        public bool execute(MelveLin.engine.GenericArmEngine engine, string parameter)
        {
            return execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            FNSEGRNExchangeAction fnsEgrnAction = new FNSEGRNExchangeAction();
            fnsEgrnAction.execute(engine, "GENERATEAUTOCHECKXML");

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load("config/AutoMailCheck.xml");

            // интеграция в плагин сверка, если он установлен
            // 1. получаем плагин из движка
            StandardMailExchangeAction sverkaHttpEbxAction = (StandardMailExchangeAction)( (MelveLin.engine.GenericPluginsManager)engine.PluginsManager).getActionPlugin("CourierPluginSverka.actions.SverkaHttpExchangeAction");
            // The Sverka step runs only when the lookup by full type name returned a plugin;
            // otherwise the loaded document passes on unchanged.
            if (sverkaHttpEbxAction != null)
            {
                // 2. Устанавливаем ему XML
                sverkaHttpEbxAction.checkMailConfigXml = xmlDocument;
                // 3. Вызываем обработку
                sverkaHttpEbxAction.execute(engine, "GENERATEAUTOCHECKXML");
                // 4. результат сохраняем
                xmlDocument = sverkaHttpEbxAction.checkMailConfigXml;
            }

            // проверяем не включен ли ещё правительственный сервер
            bool isHttpServER = engine.getBoolSetting("RSParams","HttpPortal",false);
            // RSParams/HttpPortal defaults to false when the setting is missing, so the portal
            // step runs only when it is explicitly switched on.
            if (isHttpServER)
            {
                // The variable is reused for a fresh RosstatHttpPortalExchangeAction, which is
                // given the document as the Sverka step left it, or as loaded if that step was
                // skipped.
                sverkaHttpEbxAction = new RosstatHttpPortalExchangeAction();
                sverkaHttpEbxAction.checkMailConfigXml = xmlDocument;
                // 3. Вызываем обработку
                sverkaHttpEbxAction.execute(engine, "GENERATEAUTOCHECKXML");
                // 4. результат сохраняем
                xmlDocument = sverkaHttpEbxAction.checkMailConfigXml;
            }

            // The merged document overwrites the file it was loaded from, written as the bytes
            // XmlUtil.saveIn1251 returns.
            File.WriteAllBytes("config/AutoMailCheck.xml", XmlUtil.saveIn1251(xmlDocument));
            return true;
        }
        
        /// <summary>
        /// Reports the action as available whatever the current mode.
        /// </summary>
        public bool isAvailableInCurrentMode()
        {
            return true;
        }
    }
} 
