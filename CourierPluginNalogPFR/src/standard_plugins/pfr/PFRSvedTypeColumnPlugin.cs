/*
 * Formats the document type column of the PFR document list by mapping document codes, types and
 * versions to short labels. Sorting uses the same labels.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
    [ColumnPlugin]
    public class PFRSvedTypeColumnPlugin : AbstractColumnPlugin {

        protected bool initialized = false;

        public override void init() {

            if (initialized)
                return;
            // The flag is set before filling, so a repeat call on this instance returns at once.
            // The dictionary is static and shared by every instance, so another instance repeats
            // these Add calls. The first duplicate key throws ArgumentException, the empty catch
            // swallows it, and the table keeps its existing entries.
            initialized = true;
            try {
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
            } catch {
            }
        }

        protected static Dictionary<string, string> types = new Dictionary<string, string>();

        public static string verboseType(string val) {
            try {
                // Returns the label for a known code, otherwise the input itself. For example,
                // РСВ_2014 gives РСВ (2014-2015), and an unknown X gives X. A null input makes
                // TryGetValue throw, and the catch then returns null.
                string vtype = "";
                if (!types.TryGetValue(val, out vtype))
                    vtype = val;
                return vtype;
            } catch (Exception) {
                return val;
            }
        }

        public override string formatLine(object val, IGenericArmDocument doc) {
			// Code checks run before type checks, so a подтверждениеПолучения is labelled
			// Подтверждение whatever its type. For СведенияПФР the version is preferred over the
			// code when it is not empty. A Письмо whose code is not письмоКвитанция, and any
			// unmatched document, shows its code.
			if(doc.Code == "подтверждениеПолучения")
				return "Подтверждение";
			else if(doc.Code == "протоколКвитанция")
				return "Квитанция";
			else if(doc.Code == "транспортнаяКвитанция")
				return "Трансп. квит.";
			else if (doc.docType == "СведенияПФР") {
				if (!String.IsNullOrEmpty(doc.version))
					return verboseType(doc.version);
                else
                    return verboseType(doc.Code);
			}
			else if(doc.docType == "ОшибкаОбработкиПакета")
				return "Сообщение об ошибке";
            else if (doc.docType == "Письмо") {
                if (doc.Code == "письмоКвитанция")
                    return "Квитанция";
            }
            else if (doc.docType == "УточнениеПлатежей")
                return "Запрос";
            else if (doc.docType == "РегистрацияСертификатов")
                return "Рег. сертиф";
			return doc.Code;
        }
        
        public override object getSortTagValue(object val, IGenericArmDocument doc) {
            // Sorting by the displayed text keeps the sort order consistent with what the column
            // shows.
            return formatLine(val, doc);
        }
    }
}
