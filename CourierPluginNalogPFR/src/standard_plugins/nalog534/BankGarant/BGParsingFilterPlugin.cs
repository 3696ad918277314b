/*
 * Parses a chosen file into extra list columns for picking a bank-guarantee notification, and
 * strikes out rows whose file was already imported. parse fills headers from the XML header
 * fields, and getExtraColumnNames supplies the matching column names. getItemFont queries the DOCS
 * table with the path stored by parse, so parse must run before it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using MelveLin.util;

using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.DB;

using MelveLin.mns;
using MelveLin;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    public class BGParsingFilterPlugin : DefaultFileParsingFilter
    {
        /// <summary>
        /// Parser of the last XML file parsed; a non-XML file leaves it holding the previous file's
        /// parser.
        /// </summary>
        protected MNSBankGarantParser header = null;

        public override bool parse(string fullpath)
        {
            // Cleared first so a non-XML file ends up with no column values rather than the
            // previous file's.
            headers.Clear();
            fullPath = fullpath;
            string fileName = Path.GetFileName(fullPath).ToUpper();
            // The name is upper-cased, so "notice.xml" passes; "notice.zip" returns true with
            // empty headers, so non-XML files are still accepted.
            if (!fileName.EndsWith(".XML"))
                return true;

            header = new MNSBankGarantParser("XDesc");
            header.parse(fullpath);

            // These keys must match getExtraColumnNames exactly and in the same order.
            headers.Add("ИНН", header.INN);
            headers.Add("КПП", header.KPP);
            headers.Add("№Увед", header.UvedNumber);
            headers.Add("№Гарант", header.GarantNumber);
            headers.Add("№Дог.Гарант", header.GarantDogNumber);
            return true;
        }   
		
        public override string getFileDialogTitle()
        {
            return "Выберите файл Уведомления о выдаче банковской гарантии:";
        }

        public string docTypeFilter { get; set; }

        public override string[] getExtraColumnNames()
        {
            return new string[] { "ИНН", "КПП", "№Увед", "№Гарант", "№Дог.Гарант" };
        }

        public override void setItemFontPrototype(Font prototype)
        {
            defaultFont = prototype;
            // Derived fonts are built once from the first prototype; later calls only replace
            // defaultFont.
            if(italicFont == null)
                italicFont = new Font(prototype, FontStyle.Italic);
            if(strikeoutFont == null)
                strikeoutFont = new Font(prototype, FontStyle.Strikeout);
        }

        public override Font getItemFont()
        {
            // если такой документ уже импортировали, то зачеркиваем
            if (strikeoutAlreadyImported == false)
                return null; // шрифт по умолчанию

            string fileName = Path.GetFileName(fullPath).ToUpper();
            // Matches the upper-cased bare file name among non-purged documents sent by the local
            // organization; any count above zero means already imported.
            int docsCount = DBHelper.executeScalar<int>("select count(*) from DOCS where " +
                "DOC_FILENAME=@param1 and DOC_PURGED=CAST(0 as bit) AND DOC_SENDER_ABN_ID=@param2",
                new object[] { fileName, CourierEngine.Instance.LocalOrganization.Id });

            return (docsCount == 0) ? null : strikeoutFont; // если 0, то не импортировали и не зачеркиваем
        }
    }
}
