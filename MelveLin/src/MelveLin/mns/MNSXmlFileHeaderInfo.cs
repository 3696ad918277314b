/*
 * Base class for reading the header of an FNS XML file. parse runs the checker's header reader on
 * the bytes and copies the root and Документ attributes, payer, signer, power of attorney and
 * sender details into public properties. Subclasses override parse, call this version first, and
 * then read their own fields. The reader is kept so that getExtraValue can query further values
 * later. ForceShallowParsing and NDFL2011Mode are read inside parse, so they must be set before it
 * is called.
 */
using System;
using System.Globalization;
using System.IO;
using com.rennefen.mns.xmlchecker;

namespace MelveLin.mns
{
    /// <summary>
    /// Header of an FNS XML file (КНД, format version, period, payer, signer), read with the
    /// format checker's header reader. The format-description folder is the one the checker uses.
    /// </summary>
    public class MNSXmlFileHeaderInfo
    {
        protected string xDescFolder;
        /// <summary>
        /// The reader from the last parse. It is replaced on each call and stays null until the
        /// first parse.
        /// </summary>
        protected MNSXMLHeaderReader reader;

        public MNSXmlFileHeaderInfo(string xDescFolder)
        {
            this.xDescFolder = xDescFolder;
        }

        /// <summary>
        /// Reads only the root and "Документ" attributes.
        /// </summary>
        public bool ForceShallowParsing { get; set; }
        /// <summary>
        /// 2-НДФЛ (NO_NDFL2_...): ИНН, КПП и наименование - налогового агента (СвНА/СвНАЮЛ, СвНАФЛ).
        /// </summary>
        public bool NDFL2011Mode { get; set; }

        public string IdFile { get; set; }
        public string VersionAttr { get; set; }
        public string Version { get; set; }
        public string KND { get; set; }
        public string Index { get; set; }
        public string TypeInfo { get; set; }
        public string PeriodCode { get; set; }
        public string PeriodYear { get; set; }
        public string CorrNum { get; set; }
        public string TaxCode { get; set; }
        public string INN { get; set; }
        public string KPP { get; set; }
        public string PayerName { get; set; }
        /// <summary>"1" for an organisation, "2" for a person.</summary>
        public string PayerType { get; set; }
        public string SignerType { get; set; }
        public string SignerFIO { get; set; }
        public string SenderINN { get; set; }
        public string SenderType { get; set; }
        public string MCHDGuid { get; set; }
        public bool NDFLIsWarrantForUl { get; set; }
        public DateTime DocDate { get; set; }

        /// <summary>
        /// Last day of the reporting period from ОтчетГод and Период.
        /// </summary>
        public DateTime PeriodEnd
        {
            get
            {
                int year;
                // A missing or non-numeric ОтчетГод gives DateTime.MinValue.
                if (!int.TryParse(PeriodYear, out year)) return DateTime.MinValue;
                // A null PeriodCode is passed to the period helper as "". The 99 is passed exactly
                // as written.
                java.util.Date d = com.rennefen.mns.formatchecker.util.MNSPeriodHelper.getPeriodEnd(PeriodCode ?? "", 99, year);
                // The time of day is dropped from the converted date.
                return d.ToDateTime().Date;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and discards the returned reader.
        /// </summary>
        public void parse(string filename)
        {
            parse(filename, File.ReadAllBytes(filename));
        }

        public void parse1(string filename, byte[] content)
        {
            parse(filename, content);
        }

        public virtual MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            reader = new MNSXMLHeaderReader();
            // Shallow mode must be set before read, because read uses it.
            reader.Shallow = ForceShallowParsing;
            reader.read(content);
            IdFile = reader.getIdFile();
            // Without an ИдФайл, the file name without its extension is used: "dir/NO_ABC.xml"
            // gives "NO_ABC".
            if (string.IsNullOrEmpty(IdFile)) IdFile = Path.GetFileNameWithoutExtension(filename);
            VersionAttr = reader.getFormatVersion();
            Version = VersionAttr;
            KND = reader.getKND();
            TypeInfo = reader.getValue("Файл@ТипИнф");
            Index = reader.getValue("Документ@Индекс");
            PeriodCode = reader.getValue("Документ@Период");
            PeriodYear = reader.getValue("Документ@ОтчетГод");
            CorrNum = reader.getValue("Документ@НомКорр");
            TaxCode = reader.getValue("Документ@КодНО");
            DateTime d;
            // If ДатаДок is missing or not in dd.MM.yyyy form, DocDate keeps whatever value it had
            // before this call.
            if (DateTime.TryParseExact(reader.getValue("Документ@ДатаДок"), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                DocDate = d;
            // 2-НДФЛ: отчитывается налоговый агент (СвНА), а не налогоплательщик
            string ul = NDFL2011Mode ? "СвНАЮЛ" : "НПЮЛ";
            string fl = NDFL2011Mode ? "СвНАФЛ" : "НПФЛ";
            // An organisation is chosen when its ИННЮЛ is non-empty. Otherwise the payer is taken
            // as a person, with KPP set to "" and the name built from the ФИО parts. With
            // NDFL2011Mode these lookups use the agent's СвНАЮЛ and СвНАФЛ instead of НПЮЛ and
            // НПФЛ.
            string innUl = reader.findValue(ul + "@ИННЮЛ");
            if (!string.IsNullOrEmpty(innUl))
            {
                PayerType = "1";
                INN = innUl;
                KPP = reader.findValue(ul + "@КПП");
                PayerName = reader.findValue(ul + "@НаимОрг");
            }
            else
            {
                PayerType = "2";
                INN = reader.findValue(fl + "@ИННФЛ");
                KPP = "";
                PayerName = (reader.findValue(fl + "/ФИО@Фамилия") + " " + reader.findValue(fl + "/ФИО@Имя") + " " + reader.findValue(fl + "/ФИО@Отчество")).Trim();
            }
            SignerType = reader.findValue("Подписант@ПрПодп");
            SignerFIO = (reader.findValue("Подписант/ФИО@Фамилия") + " " + reader.findValue("Подписант/ФИО@Имя") + " " + reader.findValue("Подписант/ФИО@Отчество")).Trim();
            MCHDGuid = reader.findValue("СвДов@НомДовер");
            // The sender INN is taken from СвОтпр ИННЮЛ, then from СвОтпр ИННФЛ, and finally from
            // the payer INN.
            SenderINN = reader.findValue("СвОтпр@ИННЮЛ");
            if (string.IsNullOrEmpty(SenderINN)) SenderINN = reader.findValue("СвОтпр@ИННФЛ");
            if (string.IsNullOrEmpty(SenderINN)) SenderINN = INN;
            SenderType = reader.findValue("СвОтпр@ПрОтпр");
            return reader;
        }

        /// <summary>
        /// Any header value by "Element@Attr" relative to "Документ" (e.g. "УВПСХ@ПрЗаяв"); "" if absent.
        /// </summary>
        public string getExtraValue(string key)
        {
            if (reader == null) return "";
            // The key is tried first under Документ. If that gives an empty value,
            // reader.findValue is asked with the bare key.
            string v = reader.getValue("Документ/" + key);
            return string.IsNullOrEmpty(v) ? reader.findValue(key) : v;
        }
    }
}
