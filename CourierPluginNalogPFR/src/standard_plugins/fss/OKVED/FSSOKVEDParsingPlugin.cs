/*
 * File filter used on import to recognise applications confirming the main type of economic
 * activity. parse accepts the file whenever the base filter does. It then tries the application
 * parser and records the result, and fills the header values shown as extra columns.
 * isContentSuitable reports whether that parse succeeded, so it is meaningful only after parse.
 */
using System;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    /// <summary>
    /// Отбор файлов заявлений о подтверждении ОВЭД при импорте: файл подходит, если разбирается
    /// парсером заявления; рег. номер, год и код ОКВЭД показываются в списке файлов.
    /// </summary>
    public class FSSOKVEDParsingPlugin : DefaultFileParsingFilter
    {
        /// <summary>
        /// Created anew for each file through the virtual createParser, so derived filters can
        /// substitute their own parser.
        /// </summary>
        protected FSSOKVEDRequestParser parser;
        private bool parsed = false;

        protected virtual FSSOKVEDRequestParser createParser()
        {
            return new FSSOKVEDRequestParser();
        }

        public override bool parse(string fullpath)
        {
            if (!base.parse(fullpath))
                return false;
            parser = createParser();
            try
            {
                parser.parse(fullpath);
                // The flag is set before the headers are filled. If reading a property throws, the
                // catch resets it to false, but headers already written stay in place.
                parsed = true;
                headers["Рег.номер"] = parser.RegNum;
                headers["Год"] = parser.Year;
                headers["ОКВЭД"] = parser.OKVED;
            }
            catch (Exception ex)
            {
                parsed = false;
                RennefenLogger.infoDevMode("Файл " + fullpath + " не является заявлением о подтверждении ОВЭД: " + ex.Message);
            }
            return true;
        }

        public override bool isContentSuitable()
        {
            return parsed;
        }

        public override string[] getExtraColumnNames()
        {
            // These names must match the header keys written in parse.
            return new[] { "Рег.номер", "Год", "ОКВЭД" };
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл заявления о подтверждении основного вида экономической деятельности";
        }
    }
}
