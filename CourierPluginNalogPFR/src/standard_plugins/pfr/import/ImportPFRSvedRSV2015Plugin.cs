/*
 * Imports an RSV 2015 package with the PFRRSV2015ParsingFilter type and a two-pattern dialog
 * filter, and validates the set of attachment types. checkAttTypes reads the correction number and
 * the first "110" row of Раздел1 from the main file. Only a primary submission (number 0) with a
 * non-zero or unparseable value in that row must also carry the АДВ10 and ИС packs, three types in
 * all.
 */
using System;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using System.Collections.Generic;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using System.Linq;
using MelveLin.util;
using System.Xml;
using Courier.NET.GUI;
using Courier.NET.DB;
using MelveLin.engine;
using System.Globalization;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    internal class ImportPFRSvedRSV2015Plugin : ImportPfrSvedRSVPlugin
    {

        protected override void init()
        {
            base.init();
            version = "РСВ_2015";
        }

        public override Type getFileParsingFilterType()
        {
            return new PFRRSV2015ParsingFilter().GetType();
        }


        public override string getFileDialogFilter()
        {
            // The first pattern embeds the code from getPFRCode; the second has no code and
            // matches any six characters.
            return "Файлы СФР|PFR-*-" + getPFRCode() + "-*.xml;ПФР_??????_РСВ-2_*.xml";
        }

        protected override void checkAttTypes(Dictionary<String, Int32> types, String first)
        {
            // types is keyed by attachment type; more than three distinct types, or no пачкаРСВ
            // key, is rejected before any file is read.
            if (types.Count > 3)
                throw new RegularExceptionWithMessage("Недопустимое количество файлов", "WARN");
            if (!types.Keys.Contains("пачкаРСВ"))
                throw new RegularExceptionWithMessage("Необходимо наличие основного файла РСВ", "WARN");

            //Прочитаем нулевик из основного файла
            XmlDocument doc = new XmlDocument();
            XmlNode r1 = null;
            // Files in attnames are loaded in turn until one has a Раздел1 element; doc keeps that
            // file, and if none has one the remaining checks are skipped.
            foreach (String att in attnames)
            {
                doc.Load(att);
                r1 = doc.GetElementsByTagName("Раздел1")[0];
                if (r1 != null)
                {
                    break;
                }
            }
            if (r1 == null)
                return;
            int c = 0;
            XmlNodeList c1 = doc.GetElementsByTagName("НомерУточнения");
            if (c1 == null || c1.Count == 0)
                c1 = doc.GetElementsByTagName("НомерКорр");
            // НомерКорр is only the fallback tag; if the found text does not parse, c stays 0 and
            // the file is treated as a primary submission.
            if (c1 != null && c1.Count != 0)
                int.TryParse(c1[0].InnerText, out c);
            else
            {
                throw new RegularExceptionWithMessage("Не удалось обнаружить тэги НомерУточнения или НомерКорр в основном файле!", "WARN");
            }
            //ищем раздел 1 данные
            bool isNul = true;
            double v = 0;
            foreach (XmlNode s in r1.ChildNodes)
            {
                if (s.FirstChild.InnerText == "110")
                {
                    // Only the first row whose first child reads "110" is examined, from its
                    // second child on. AllowDecimalPoint accepts "0.00" but not a sign or spaces,
                    // so "-5" or an empty cell fails to parse and counts as non-zero.
                    for (int i = 1; i < s.ChildNodes.Count; i++)
                    {
                        if (double.TryParse(s.ChildNodes[i].InnerText, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v))
                        {
                            if (v != 0)
                            {
                                isNul = false;
                                break;
                            }
                        }
                        else
                        {
                            isNul = false;
                            break;
                        }
                    }
                    break;
                }
            }
            // Example: c = 0 and a row "110", "0", "15.5" make isNul false, so types {пачкаРСВ,
            // пачкаАДВ10} fails the check for fewer than three types.
            if (c == 0 && !isNul)
            {
                if (types.Count < 3)
                    throw new RegularExceptionWithMessage("Недопустимое количество вложений для данного вида документов", "WARN");
                if (!types.Keys.Contains("пачкаАДВ10"))
                    throw new RegularExceptionWithMessage("Необходимо наличие вложения АДВ 6-2", "WARN");
                if (!types.Keys.Contains("пачкаИС"))
                    throw new RegularExceptionWithMessage("Необходимо наличие вложения СЗВ-К", "WARN");
            }
        }

    }
}
