/*
 * Message plugin for СИоРУН documents that forbids adding attachments and marks every attachment
 * as not deletable.
 */
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgSIORUNDocPlugin : PfrMsgPlugin
    {
        protected override void init()
        {
            base.init();
            code = "СИоРУН";
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return false;
        }

    }
}
