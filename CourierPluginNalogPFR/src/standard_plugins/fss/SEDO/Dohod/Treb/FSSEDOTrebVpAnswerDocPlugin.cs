/*
 * Makes VP demand answers read-only: init keeps the base setup, then sets the document code and
 * turns editing off, and both attachment overrides return false, so attachments can be neither
 * added nor deleted.
 */
using Courier.NET.engine;
using Courier.NET.DB;

using MelveLin.util;
 
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Control = System.Windows.Forms.Control;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Treb
{
    /// <summary>
    /// Viewer for VP demand answers: not editable, no attachments can be added or removed.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOTrebVpAnswerDocPlugin : FSSEDODocPlugin
    {
        #region Override methods
        protected override void init()
        {
            // The base runs first so the code and edit flag assigned below replace any values it
            // sets.
            base.init();
            code = "ОтветНаТребПоВП";
            isEditApplicable = false;
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return false;
        }

        #endregion
    }
}
