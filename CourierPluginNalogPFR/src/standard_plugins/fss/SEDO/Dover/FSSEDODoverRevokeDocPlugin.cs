/*
 * Sets up an FSSSOAPDocPlugin for type ФССЭДО and code МЧДОтзыв, assigning both after base.init so
 * these values win.
 */
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDODoverRevokeDocPlugin : FSSSOAPDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "МЧДОтзыв";
        }

    }
}
