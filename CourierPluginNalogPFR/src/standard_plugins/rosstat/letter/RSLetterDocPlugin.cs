/*
 * Document plugin for outgoing respondent letters. init runs the base Rosstat setup first, then
 * fixes the type and code and switches format checking off. Attachments are always allowed, and
 * each attached file gets the letter-attachment type whatever its name.
 */
using System.Windows.Forms;
using Courier.NET.GUI;
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;

using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letter
{
    [CourierDocPluginAttribute]
    public class RSLetterDocPlugin : RSDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент";
            code = "письмо";
            isFormatCheckApplicable = false;
        }

        protected override bool isAttachAvailable()
        {
            return true;
        }

        protected override string getAttacmentDocType(string file)
        {
            return "приложениеПисьма";
        }
    }
}
