using Courier.NET.engine;
using Courier.NET.gui;
using Courier.NET.DB;

using MelveLin.util;
using MelveLin.util.db;
 
using PCUtil = CourierPluginNalogPFR.util.BaseVarUtil;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Control = System.Windows.Forms.Control;
using Courier.NET.gui.common;
using Courier.NET.gui.client;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Treb
{
    /// <summary>
    /// Viewer for KP demand answers: not editable, no attachments can be added or removed.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOTrebKpAnswerDocPlugin : FSSEDODocPlugin
    {
        #region Override methods
        protected override void init()
        {
            base.init();
            code = "ОтветНаТребПоКП";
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
