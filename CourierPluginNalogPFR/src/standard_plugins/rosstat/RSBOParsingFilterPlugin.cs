using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.nalog;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    public class RSBOParsingFilterPlugin : NalogParsingFilterPlugin {
        // Строгая проверка - чтобы принимать сообщения только Росстата!
        public override bool isContentSuitable() {
            // Both the base checks and the Rosstat checks must pass.
            if (!base.isContentSuitable())
                return false;
            try {
                string tm = headers["КНД"] as String;
                // A missing or non-string КНД header throws and is treated as not suitable.
                return (tm.StartsWith("071") || tm.StartsWith("171")) && RosstatHelper.isRosstatNBOFilename(Path.GetFileName(fullPath));
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Текущий метод проверяет, надо ли рисовать данный конкретный элемент зачеркнутым - 
        /// потому что импортирован или отправлен и дальнейшие с ним действия могут и не требоваться по умолчанию.
        /// </summary>
        public override Font getItemFont() {
            if (!strikeoutAlreadyImported)
                return null;
            if (fullPath == null)
                return null;
            // The stored file name is compared in lower case, matching only documents that were
            // not purged and that we sent.
            string fileName = Path.GetFileName(fullPath).ToLower();
            try {
                return DBHelper.executeScalar<int>("select count(*) from DOCS where DOC_FILENAME=@param1 and DOC_PURGED=CAST(0 as bit) " +
                    "AND DOC_SENDER_ABN_ID=@param2 ",
                    fileName, CourierEngine.Instance.LocalOrganization.Id) == 0 ? null : DefaultFileParsingFilter.strikeoutFont;
            } catch (Exception) {
                // If the database query fails the item is shown italic strikeout, so it stands
                // apart from both the plain and the imported look.
                return new Font(DefaultFileParsingFilter.strikeoutFont, FontStyle.Italic);
            }
        }
    }
}
