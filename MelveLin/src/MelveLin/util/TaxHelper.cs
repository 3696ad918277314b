/*
 * Static checks and normalisers for numeric identifier strings. Each check method returns an empty
 * string when the value passes and a Russian message naming the first problem otherwise, so
 * callers test the result with string.IsNullOrEmpty. The check-digit methods recompute a weighted
 * sum or remainder from the leading digits and compare it with the trailing digit or digits, using
 * checkNum for digit and length tests where needed. The only shared state is a set of static
 * compiled Regex instances.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;

namespace MelveLin.util
{
    public class TaxHelper
    {
        /// <summary>
        /// The same patterns as snilsValidator and snilsNoDashesValidator: "123-456-789 01" matches
        /// the first and "12345678901" the second.
        /// </summary>
        public const string SNILS_REGEX = @"^([0-9]{3}[-][0-9]{3}[-][0-9]{3}\s{1}[0-9]{2})$";
        public const string SNILS_REGEX_NO_DASHES = @"^\d{11}$";

        public TaxHelper()
        { }
        /// <summary>
        /// Проверка на соответствие цифровому формату
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkNum(string val)
        {
            // Reports the 1-based position of the first character outside '0'..'9': "12a4" gives
            // the position-3 message, and an empty string passes.
            int len = val.Length;
            char[] a = val.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                if (a[i] > '9' || a[i] < '0')
                {
                    return "Ошибка в разряде " + (i + 1).ToString();
                }
            }
            return "";
        }


        /// <summary>
        /// Проверка значения строчки на число, и на указанную длину
        /// </summary>
        /// <param name="val"></param>
        /// <param name="length">требуемая длина - если длина =0, то не проверяется</param>
        /// <param name="allowEmpty">если allowEmpty = true и length=0 на пустую строку ""</param>
        /// <returns></returns>
        public static string checkNum(string val, int length, bool allowEmpty)
        {
            // An empty string passes the length test whenever allowEmpty is true, whatever the
            // length; checkNum("", 9, true) returns "", while checkNum("12345678", 9, true) gives
            // the length message. With length 0, only the empty string passes the length test.
            if ((val.Length != length) && (!((val.Length == 0) & allowEmpty)))
            {
                return "Неверная длина поля";
            }
            return checkNum(val);
        }


        /// <summary>
        /// Nine characters: two digits that are not both zero, two digits, two digits or uppercase
        /// Latin letters, and three digits.
        /// </summary>
        protected static Regex kppValidator = new Regex(@"^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$", RegexOptions.Compiled);

        /// <summary>
        /// Проверка КПП
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkKPP(string val, bool allowEmpty)
        {
            // Null or empty is accepted only with allowEmpty; otherwise the value goes to the
            // regex.
            if (allowEmpty && string.IsNullOrEmpty(val))
                return "";
            if (!kppValidator.IsMatch(val))
            {
                return "Значение КПП не проходит по маске";
            }
            if (val.Equals("111111111") ||
                val.Equals("000000000"))
            {
                return "КПП не должен состоять только из нулей и единиц";
            }
            return "";
        }


        /// <summary>
        /// Проверка БИК
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkBIK(string val)
        {
            // Exactly nine digits, and an empty string is rejected.
            return checkNum(val, 9, false);
        }
        /// <summary>
        /// Проверка ОГРН 
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkOGRN(string val)
        {
            // The divisor is 11 for lengths under 15 and 13 otherwise, applied to all digits but
            // the last. A remainder of 10 or more keeps its last digit, so 10 requires a trailing
            // 0 and 12 (possible only with 13) requires 2. Non-digits or a length under 2 throw
            // inside the try and give the calculation message.
            int len = val.Length;
            if (val.Equals("0000000000000") ||
                val.Equals("000000000000000") ||
                val.Equals("1111111111111") ||
                val.Equals("111111111111111"))
            {
                return "Не должен состоять только из нулей или единиц";
            }
            try
            {
                long main1 = long.Parse(val.Substring(0, (len - 1)));
                long control1 = long.Parse(val.Substring(len - 1));
                long c10 = main1 % ((len < 15) ? 11 : 13);
                if (c10 > 9)
                {
                    c10 %= 10;
                }
                bool isOk = c10 == control1;
                if (!isOk)
                {
                    return "Ошибка в контрольном разряде";
                }
            }
            catch (Exception)
            {
                return "Ошибка вычисления контрольного разряда";
            }
            return "";
        }
        /// <summary>
        /// Проверка ОГРН
        /// Может разрешить пустую строку с флажком allowEmpty
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkOGRN(string val, bool allowEmpty, bool allowZerosForOGRNIP = false)
        {
            // Only lengths 13 and 15 reach the check-digit test; other non-empty lengths get a
            // message that includes the length.
            if (string.IsNullOrEmpty(val))
            {
                if (allowEmpty)
                {
                    return "";
                }
                return "Поле не должно быть пустым.";
            }
            int len = val.Length;
            if (len == 13)
            {
                return checkOGRN(val);
            }
            if ((len == 15))
            {
                // The 15-zero value passes only with this flag; the 13-zero value is always
                // rejected by the inner check.
                if (allowZerosForOGRNIP && val == "000000000000000")
                {
                    return "";
                }
                return checkOGRN(val);
            }
            return "Неверная длина (" + len.ToString() + ")";
        }

        /// <summary>
        /// СНИЛС - формат 000-000-999 96 
        /// </summary>

        protected static Regex snilsValidator = new Regex(@"^([0-9]{3}[-][0-9]{3}[-][0-9]{3}\s{1}[0-9]{2})$", RegexOptions.Compiled);

        protected static Regex snilsNoDashesValidator = new Regex(@"^\d{11}$", RegexOptions.Compiled);

        /// <summary>
        /// "12345678901" becomes "123-456-789 01"; anything that is not exactly 11 digits,
        /// including an already formatted value, is returned unchanged.
        /// </summary>
        public static string reformatSnils(string snils) {
            if (!snilsNoDashesValidator.IsMatch(snils))
            {
                return snils;
            }
            return snils.Substring(0,3) + "-" + snils.Substring(3,3) + "-" + snils.Substring(6,3) + " " + snils.Substring(9);
        }

        public static string checkSnils(string val)
        {
            // The length is checked before the regex so the message can report it.
            if (val.Length != 14)
            {
                return "Неверная длина (" + val.Length.ToString() + ")";
            }
            if (!snilsValidator.IsMatch(val))
            {
                return "Значение СНИЛС не проходит по маске";
            }
            if (val.Equals("000-000-000 00"))
            {
                return "СНИЛС не может быть = " + val;
            }
            // The nine digits without dashes are weighted 9 down to 1: for "123-456-789" the sum
            // is 165, snilsControlSumCheck gives 64, so "123-456-789 64" passes.
            const int K = 11;
            string ss_last = val.Substring(12);
            int ss_last_int = Int32.Parse(ss_last);

            //ВЫЧИСЛЯЕТСЯ КОНТРОЛЬНАЯ ЦИФРА
            string s = val.Substring(0, 11).Replace("-", string.Empty);
            int t = 0;
            {
                int i = K - 2;
                foreach (char c in s)
                {
                    int a = int.Parse(c.ToString());
                    int d = a * i;
                    t += d;
                    i--;
                }
                t = snilsControlSumCheck(t);
                if (t != ss_last_int)
                {
                    return "Ошибка в контрольном разряде!";
                }
                return "";
            }
        }
        /// <summary>
        /// Рекурсивный метод выполнения контрольных операций над суммой 
        /// </summary>
        /// <param name="controlSum"></param>
        /// <returns></returns>
        private static int snilsControlSumCheck(int controlSum)
        {
            // Sums of 100 or 101 become 0, sums up to 99 stay as they are, and larger sums are
            // reduced mod 101 and checked again: 165 gives 64, and 201 gives 100 and then 0.
            if (controlSum == 100 | controlSum == 101)
            {
                controlSum = 0;
            }
            if (controlSum > 101)
            {
                int controlSumTemp = controlSum % 101;
                controlSum = snilsControlSumCheck(controlSumTemp);
            }
            return controlSum;
        }
        /// <summary>
        /// Проверка ОКПО "40 % ошибок в корректности значения поля Код по ОКПО 
        /// связаны с недостоверностью введённых данных. Для снижения доли данных 
        /// ошибок разработан алгоритм проверки корректности кода по ОКПО, который позволяет отсеивать 
        /// ошибочные значения. Алгоритм основан на контроль значения 9-го или 10-го разряда кода по ОКПО."
        /// </summary>
        /// <param name="okpo"></param>
        /// <returns></returns>
        public static string checkOKPOLessStrict(string okpo)
        {
            // When the full check fails on a 10-character value, only its first eight characters
            // are checked again as an 8-digit code, so the last two are ignored even if they are
            // not digits. "1234567800" fails checkOKPO but passes here because "12345678" is
            // valid.
            string res = checkOKPO(okpo);
            if (String.IsNullOrEmpty(res))
            {
                return "";
            }
            if (okpo.Length != 10)
            {
                return res;
            }
            return checkOKPO(okpo.Substring(0,8));
        }

        /// <summary>
        /// Lengths 8, 10 and 14 are accepted, and a 14-digit value is checked only on its first
        /// eight digits. The last digit is the control digit. The other digits are weighted 1, 2, 3
        /// and so on, and the sum is taken mod 11. For "12345678" the sum is 140, which gives 8 and
        /// passes.
        /// </summary>
        public static string checkOKPO(string okpo)
        {
            int len = okpo.Length;
            switch (len)
            {
                case 8:
                case 10:
                case 14:
                    string isNum = checkNum(okpo);
                    if (!String.IsNullOrEmpty(isNum))
                    {
                        return isNum;
                    }
                    if (len == 14)
                    {
                        okpo = okpo.Substring(0, 8);
                        len = 8;
                    }
                    if (len > 10)
                    {
                        return "";
                    }
                    char[] okpochars = okpo.Substring(0, len - 1).ToCharArray();
                    int weight1 = 1;
                    int weight1Result = 0;
                    int controlNumber = Int32.Parse(okpo[len - 1].ToString());
                    foreach (char c in okpochars)
                    {
                        weight1Result += weight1 * Int32.Parse(c.ToString());
                        weight1++;
                        if (weight1 > 10)
                        {
                            weight1 = 1;
                        }
                    }
                    weight1Result %= 11;
                    // A first remainder of 10 triggers a second pass with weights starting at 3.
                    if (weight1Result == 10)
                    {
                        weight1 = 3;
                        weight1Result = 0;
                        foreach (char c in okpochars)
                        {
                            weight1Result += weight1 * Int32.Parse(c.ToString());
                            weight1++;
                            if (weight1 > 10)
                            {
                                weight1 = 1;
                            }
                        }
                    }
                    weight1Result %= 11;
                    // If the second pass also gives 10, the control digit must be 0.
                    if (weight1Result == 10)
                    {
                        weight1Result = 0;
                    }
                    if (weight1Result == controlNumber)
                    {
                        return "";
                    }
                    return "Ошибка в контрольном разряде!";
            }
            return "Неверная длина (" + len.ToString() + ")";
        }
        /// <summary>
        /// Поиск в строке разбитой по строкам с разделителем ";":
        ///     найти подстроку ключ + ":"
        ///     из нее взять все что идет после этой подстроки и до первого (true)
        ///     очистить края значения от пробелов и вернуть
        /// </summary>
        /// <param name="key"></param>
        /// <param name="csv"></param>
        /// <returns></returns>
        public static string getTaggedValueFromCSV(string key, string csv)
        {
            // Finds the first "key:" anywhere in the text, including inside a longer tag name, and
            // takes the value up to the next ';'. For "INN: 123;KPP: 456" with key "INN", the
            // result is "123".
            int pos = csv.IndexOf(key + ":");
            if (pos < 0)
            {
                return "";
            }
            string str = csv.Substring(pos);
            pos = str.IndexOf(";");
            int pos1 = str.IndexOf("\r");
            // A carriage return shortens the value only when it comes before a ';'; when there is
            // no ';', the rest of the text is kept.
            if (pos1 > 0 && pos1 < pos)
            {
                pos = pos1;
            }
            if (pos >= 0)
            {
                str = str.Substring(0, pos);
            }
            // Everything after the first colon of the cut segment is returned, with surrounding
            // spaces trimmed.
            pos = str.IndexOf(":");
            str = str.Substring(pos + 1).Trim();
            return str;
        }

        /// <summary>
        /// Проверка ИНН 
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string checkINN(string val)
        {
            int len = val.Length;
            switch (len)
            {
                case 10:
                case 12:
                    {

                        // Twelve zeros are accepted before any other check, while ten zeros, ten
                        // ones and twelve ones are rejected.
                        if (val.Equals("000000000000"))
                        {
                            return "";
                        }
                        if (
                            val.Equals("0000000000") ||
                            val.Equals("1111111111") ||
                            val.Equals("111111111111")
                            )
                        {
                            return "Не должен состоять только из нулей или единиц";
                        }
                        // Positional weights: d for the 10-character form, d2 and d3 (each with
                        // extra leading weights) for the two control digits of the 12-character
                        // form.
                        byte[] d = { 2, 4, 10, 3, 5, 9, 4, 6, 8 };
                        byte[] d2 = { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
                        byte[] d3 = { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
                        try
                        {
                            if (val.Length == 10)
                            {
                                int control = 0;
                                // The weighted sum is taken mod 11 and then mod 10: for
                                // "1000000002" the sum is 1×2 = 2, which equals the tenth digit,
                                // so it passes.
                                for (int i = 0; i < 9; i++)
                                {
                                    int v = int.Parse(val.Substring(i, 1));
                                    control += v * d[i];
                                }

                                control %= 11;
                                control %= 10;
                                int r1 = int.Parse(val.Substring(9, 1));
                                if (r1 !=
                                    control)
                                {
                                    return "Ошибка в контрольном разряде";
                                }
                            }
                            else if (val.Length == 12)
                            {
                                {
                                    // The 11th digit is checked against d2 over the first ten
                                    // digits, and the 12th against d3 over the first eleven, so
                                    // the 11th digit is part of the second sum.
                                    int h = 0;
                                    for (int i = 0; i < 10; i++)
                                    {
                                        int v = int.Parse(val.Substring(i, 1));
                                        h += v * d2[i];
                                    }
                                    h %= 11;
                                    h %= 10;
                                    int control = 0;
                                    for (int i = 0; i < 11; i++)
                                    {
                                        int v = int.Parse(val.Substring(i, 1));
                                        control += v * d3[i];
                                    }
                                    control %= 11;
                                    control %= 10;
                                    int r1 = int.Parse(val.Substring(10, 1));
                                    int r2 = int.Parse(val.Substring(11, 1));
                                    if (r1 != h || r2 != control)
                                    {
                                        return "Ошибка в контрольном разряде";
                                    }
                                }
                            }
                            return "";

                        }
                        catch (Exception)
                        {
                            // A non-digit character makes int.Parse throw, which ends here.
                            return "Ошибка в ИНН, невозможно вычислить контрольный разряд";
                        }
                    }
                default:
                    return "Неверная длина реквизита";
            }
        }



        /// <summary>
        /// В соответствии с приложением 17 к Правилам документов, удостоверяющих личность для регистрации юридических лиц
        /// </summary>
        /// <param name="serianun"></param>
        /// <param name="docCode"></param>
        /// <returns></returns>
        public static string reformatPassportRFSeriaNumber(string serianum, string docCode = "21")
        {
            // Only doc code "21" is reformatted. Spaces, dashes, commas and dots are removed, and
            // exactly ten remaining characters are split 2-2-6: "1234-567890" becomes "12 34
            // 567890". Otherwise the input is returned unchanged.
            if (docCode != "21")
            {
                return serianum;
            }
            string purenum = serianum.Replace(" ", "").Replace("-", "").Replace(",", "").Replace(".", "");
            if (purenum.Length != 10)
            {
                return serianum;
            }
            return purenum.Substring(0, 2) + " " + purenum.Substring(2, 2) + " " + purenum.Substring(4);
        }


    }
}
