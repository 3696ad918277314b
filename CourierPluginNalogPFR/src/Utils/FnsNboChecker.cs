using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MelveLin.GUI;
using MelveLin.util;

namespace CourierPluginNalogPFR.Utils
{
    /// <summary>
    /// Проверка контрагентов книг покупок и продаж: каждый контрагент (элемент с атрибутом ИННЮЛ
    /// или ИННФЛ и, для организаций, КПП) проверяется по контрольным разрядам ИНН и формату КПП;
    /// ИНН самого налогоплательщика (myINN) пропускается. Ошибочные пишутся в лог.
    /// </summary>
    public static class FnsNboChecker
    {
        /// <summary>
        /// INN of the filer, left out of the check.
        /// </summary>
        public static string myINN;

        /// <summary>
        /// Proxy password kept for this run once the user has entered it (the web service clients
        /// read and fill it).
        /// </summary>
        public static string proxyPwd;

        /// <summary>
        /// Checks the counterparties of the XML book; countTotal gets the number of distinct ones
        /// checked. Returns false when one fails or the file cannot be read; errorIsCritical is set
        /// when the file itself cannot be read.
        /// </summary>
        public static bool checkContragents(Stream xml, string filename, out bool errorIsCritical, out int countTotal)
        {
            errorIsCritical = false;
            countTotal = 0;
            HashSet<string> seen = new HashSet<string>();
            bool ok = true;
            try
            {
                XmlReaderSettings rs = new XmlReaderSettings();
                rs.DtdProcessing = DtdProcessing.Ignore;
                rs.XmlResolver = null;
                using (XmlReader r = XmlReader.Create(xml, rs))
                {
                    while (r.Read())
                    {
                        if (r.NodeType != XmlNodeType.Element) continue;
                        string innUL = r.GetAttribute("ИННЮЛ");
                        string inn = innUL ?? r.GetAttribute("ИННФЛ");
                        if (string.IsNullOrEmpty(inn) || inn == myINN) continue;
                        string kpp = innUL != null ? (r.GetAttribute("КПП") ?? "") : "";
                        if (!seen.Add(inn + "/" + kpp)) continue;
                        countTotal++;
                        string err = checkINN(inn);
                        if (err == null && innUL != null && !RegExHelper.isValidKPP(kpp)) err = "неверный КПП " + kpp;
                        if (err != null)
                        {
                            ok = false;
                            RennefenLogger.warn("Файл " + filename + ": контрагент ИНН " + inn + (kpp != "" ? " КПП " + kpp : "") + " не прошёл проверку: " + err);
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                errorIsCritical = true;
                RennefenLogger.error("Не удалось прочитать файл " + filename + " для проверки контрагентов", ex);
                return false;
            }
            return ok;
        }

        /// <summary>
        /// Null for a valid INN (10 or 12 digits with correct check digits), else the reason.
        /// </summary>
        public static string checkINN(string inn)
        {
            if (inn == null || (inn.Length != 10 && inn.Length != 12)) return "ИНН должен содержать 10 или 12 цифр";
            foreach (char c in inn)
                if (c < '0' || c > '9') return "ИНН должен состоять из цифр";
            if (inn.Length == 10)
                return checkDigit(inn, new[] { 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[9] - '0' ? null : "неверное контрольное число ИНН";
            bool ok = checkDigit(inn, new[] { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[10] - '0'
                && checkDigit(inn, new[] { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[11] - '0';
            return ok ? null : "неверное контрольное число ИНН";
        }

        private static int checkDigit(string inn, int[] weights)
        {
            int sum = 0;
            for (int i = 0; i < weights.Length; i++)
                sum += (inn[i] - '0') * weights[i];
            return sum % 11 % 10;
        }
    }
}
