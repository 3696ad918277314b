/*
 * Signs the additional files of taxpayer letters of type NALOG534NPLETTER. Each APPINDX attachment
 * and, if present, the power of attorney attachment are signed with the same certificate pair.
 */
using MelveLin.engine;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    [CourierDocPlugin]
    public class SignNpLetterPlugin : SignNalogPlugin534
    {
        protected override void init()
        {
            docType = "NALOG534NPLETTER";
        }

        protected override void signAdditionalFiles(CourierCert courierCert, X509Certificate2 cert)
        {
			// подписываем вложения (по типу "приложение")
            List<CourierAttachment> atts =
                CourierAttachment.getAll<CourierAttachment>(
                    "ATT_DOC_ID=@param1 and ATT_DOC_TYPE in ('"+
                    CourierAttachment.ATTACHMENT_TYPE_APPINDX + "')",
                    "",
                    document.Id);
            signAttachments(courierCert, cert, atts);

            // ищем доверенность и подписываем
            CourierAttachment docWarantAttachment = CourierAttachment.get<CourierAttachment>(
                       "ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, CourierAttachment.ATTACHMENT_TYPE_DOVERENNOST);

            if (docWarantAttachment != null)  
                signFile(courierCert, cert, docWarantAttachment.getFile(), docWarantAttachment.Id);
        }

	    public override List<string> getPluginAliasTypes(){
            return null;
	    }

		/// <summary>
		/// Returns true when either of the two lowest flag bits is set. Flags 2 give 2 &amp; 3 = 2,
		/// which is true, while flags 4 give 0, which is false.
		/// </summary>
		public override bool checkSignaturesSet()
		{
			int isSignFlag = getSignatureFlags();
			return (isSignFlag & 3) > 0;
		}
    }
}
