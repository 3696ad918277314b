/*
 * Sets up a plugin that creates "ФССЭДО" documents with code "ЗаявлСправРасч" and names each new
 * document's file after a newly generated identifier.
 */
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
    /// <summary>
    /// Плагин создания документа "Заявка на получение документов"
    /// </summary>
    [CourierDocPluginAttribute]
    public class FSSEDOCreateApplicationDocPlugin : FSSEDOCreateDocPluginBase
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ЗаявлСправРасч";
        }

        protected override string generateFileName(CourierDocument document)
        {
            // The identifier is stored on the document before the name is built, so the document
            // and its file name carry the same value, as in "Application_" + id + ".xml".
            document.GUID = MelveLin.util.TextUtils.getGUIDNoDashes();
            return "Application_" + document.GUID + ".xml";
        }
    }
}
