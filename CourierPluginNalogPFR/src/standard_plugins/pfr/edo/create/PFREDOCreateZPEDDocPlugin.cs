/*
 * Registers the create plugin for the exchange application. init sets the type, code and version
 * that the base createDoc uses for the form lookup and the file name, and createXmlGenerator
 * supplies the ZPED generator that the transport file needs.
 */
using Courier.NET.engine;
using Courier.NET.Utils;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.pfr.Documents;
using System.Windows;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.create
{
    [CourierDocPlugin]
    public class PFREDOCreateZPEDDocPlugin : CreatePfrEDODocPluginBase
    {
        protected override void init()
        {
            base.init();
            docType = "СведПФР_ЭДО";
            code = "сведения";
            // This version also becomes the fourth part of the generated file name.
            version = "ЗПЭД";
            AvailableRecipientType = "ПФР";
        }
        /// <summary>
        /// Supplies the generator that builds the application for joining electronic document
        /// exchange.
        /// </summary>
        protected override PfrDocXmlGeneratorBase createXmlGenerator(CourierDocumentBaseForm form)
        {
            return new PFREDOZPEDXmlGenerator(form);
        }

        public override string generateDescription(CourierDocumentBaseForm form)
        {
            return "Заявление на регистрацию в системе ЭДО";
        }
    }
}
