/*
 * Supplies a list column that shows a short, readable type label for each document and sorts by
 * that same label. formatLine picks the label by fixed checks on the document's code and type. For
 * ПФР сведения it maps the version or code through a shared static dictionary that init fills.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using Courier.NET.standard_plugins;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
    [ColumnPlugin]
    public class PFRSvedTypeColumnPlugin : AbstractColumnPlugin
    {
        /// <summary>
        /// This flag is per instance while types is static. A second instance's init calls Add
        /// again with keys already present, which throws ArgumentException; the empty catch
        /// swallows it, so the table keeps its first contents.
        /// </summary>
        protected bool initialized = false;
        
        static protected Dictionary<string, string> types = new Dictionary<string,string>();

        public override void init()
        {
            if (initialized)
                return;
            initialized = true;

            try
            {
                types.Add("ИСЗЛ1997", "СЗВ");
                types.Add("ИСЗЛ2001", "СЗВ");
                types.Add("ИСЗЛ2002", "СЗВ");
                types.Add("ДСВ-1", "ДСВ-1");
                types.Add("ДСВ-3", "ДСВ-3");
                types.Add("РСВ", "РСВ");
                types.Add("ИСЗЛ2010", "СВВ");
                types.Add("ИСЗЛПенсия", "СВВ");
                types.Add("РСВ_2014", "РСВ (2014-2015)");
                types.Add("протокол", "Протокол");
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Returns the label mapped to val, or val itself when there is no mapping. For example,
        /// "ИСЗЛ2001" gives "СЗВ" and an unknown "XYZ" stays "XYZ". A null val makes TryGetValue
        /// throw, and the catch then returns null.
        /// </summary>
        public static string verboseType(string val)
        {
            try
            {
                String res = "";
                if (!types.TryGetValue(val, out res))
                    res = val;
                return res;
            }
            catch (Exception) 
            { 
                return val; 
            }
        }

        public override string formatLine(object val, IGenericArmDocument doc)
        {
            // The checks run in order, so the specific codes win over the docType branches, and
            // for СведенияПФР a non-empty version is preferred over the code. A Письмо without the
            // receipt code, and any unmatched type, falls through to the raw code.
            if (doc.Code == "подтверждениеПолучения")
                return "Подтверждение";
            else if (doc.Code == "протоколКвитанция")
                return "Квитанция";
            else if (doc.Code == "транспортнаяКвитанция")
                return "Трансп. квит.";
            else if (doc.docType == "СведенияПФР")
            {
                if (!String.IsNullOrEmpty(doc.version))
                    return verboseType(doc.version);
                else
                    return verboseType(doc.Code);
            }
            else if (doc.docType == "ОшибкаОбработкиПакета")
                return "Сообщение об ошибке";
            else if (doc.docType == "Письмо")
            {
                if (doc.Code == "письмоКвитанция")
                    return "Квитанция";
            }
            else if (doc.docType == "УточнениеПлатежей")
            {
                return "Запрос";
            }
            else if (doc.docType == "РегистрацияСертификатов")
                return "Рег. сертиф";
            return doc.Code;
        }

        /// <summary>
        /// Sorting uses the displayed label, so rows order by what the user sees rather than by the
        /// raw code.
        /// </summary>
        public override object getSortTagValue(object val, IGenericArmDocument doc)
        {
            return formatLine(val, doc);
        }
	}
}
