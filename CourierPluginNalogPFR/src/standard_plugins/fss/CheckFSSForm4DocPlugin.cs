/*
 * Adds Form 4 business checks before the generic XSD validation. It cross-checks the quarter in
 * the file name against TITLE/QUART_NUM, checks the format version against the versions allowed
 * for the period's end date, checks REG_NUM and DOP_NUM against the account, the file name and the
 * signing certificate, and validates the INN. All collected errors appear in one warning, and then
 * base.check runs the schema check; the result is true only when both stages pass. For a
 * non-representative account, a REG_NUM that differs from the account code, or a failed
 * certificate comparison, returns false at once without the schema check. Unexpected exceptions
 * are reported and yield false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MelveLin.mns;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]    
    public class CheckFSSForm4DocPlugin : CheckFSSDocPlugin
    {
        /// <summary>
        /// Lifespan key for Form 4; it is also used by CheckFSSF4DocPlugin.
        /// </summary>
        public const string F4REPORT = "F4REPORT";

        /// <summary>
        /// Raw YEAR_NUM text from the last checked document.
        /// </summary>
        public string year = "";
        /// <summary>
        /// QUART_NUM from the last checked document, padded to two digits.
        /// </summary>
        public string kvartal = "";
        /// <summary>
        /// The month numbers of quarter ends; a file name must end in one of these.
        /// </summary>
        readonly List<string> AVAILABLE_PERIODS = new List<string>() { "03", "06", "09", "12" };

        override protected void init()
        {
            docType = "ФСС";
            code = "Форма4";
            xsdName = "f4form_2015.xsd";
            LifeSpanCode = F4REPORT;
        }

        public override bool check(byte[] content)
        {
            try
            {
                // Takes the segment after the last underscore of the file name; for example,
                // "123_ABC_06.xml" gives "06".
                string docNum = Path.GetFileNameWithoutExtension(document.filename).Split('_').Last();
                if (!AVAILABLE_PERIODS.Contains(docNum))
                {
                    errors.Add("Период " + docNum + " в имени файла не является доступным!");
                }
                //создаем XmlDocument
                XmlDocument doc = new XmlDocument();
                MemoryStream ms = new MemoryStream(content);
                doc.Load(ms);
                XmlNode title = doc.GetElementsByTagName("TITLE")[0];
                year = XmlUtil.getAttrValue(title, "YEAR_NUM");
                kvartal = XmlUtil.getAttrValue(title, "QUART_NUM");
                // Pads the quarter, for example "6" to "06", so it matches the file-name suffix
                // and the MM part of the date parsed below.
                if (kvartal.Length == 1) kvartal = "0" + kvartal;
                version = getFSSFormatVersion(doc);
                // Falls back to the current year when YEAR_NUM is not a number, so the period-end
                // calculation can still proceed.
                int tyear = DateTime.Now.Year;
                try
                {
                    tyear = Int32.Parse(year);
                }
                catch (Exception ex2)
                {
                    errors.Add("Ошибка разбора года отчетности " + year + ": " + ex2.Message);
                }
                DateTime periodEnd = DateTime.Now;
                try
                {
                    // Computes the last day of the quarter-end month; for example, 2015 and "06"
                    // give 2015-06-01, then 2015-07-01, then 2015-06-30. An invalid month such as
                    // "13" leaves periodEnd at the current date.
                    DateTime year = DateTime.ParseExact(tyear.ToString() + "-" + kvartal + "-01", "yyyy-MM-dd",
                        System.Globalization.CultureInfo.GetCultureInfo("En-US"));
                    year = year.AddMonths(1);
                    periodEnd = year.AddDays(-1);
                }
                catch (Exception ex)
                {
                    errors.Add("Ошибка разбора периода отчетности " + tyear + "-" + kvartal + ": " + ex.Message);
                }

                MNSFileParser fp = new MNSFileParser("XDesc");
                List<string> vlist = fp.findFormatVersionsForPeriod(F4REPORT, periodEnd, 0);
                // If no versions are known for the period, only a non-empty version is an error;
                // an empty version passes here.
                if (vlist.Count == 0 && version != "")
                {
                    errors.Add("Версия " + version + " не подходит для периода " + year + "-" + kvartal + " (период не обнаружен в lifespan.xml)");
                }
                // For example, with allowed versions ["1.1", "1.2"] and version "1.0", the message
                // lists "1.1,1.2".
                if (vlist.Count > 0 && !vlist.Contains(version))
                {
                    errors.Add("Версия " + version + " не подходит для периода " + year + "-" + kvartal + " (допустимо: " +
                        TextUtils.getCommaSeparatedList(vlist, false, ",") + ")");
                }

                string reg_num = XmlUtil.getAttrValue(title, "REG_NUM");
                string dop_num = XmlUtil.getAttrValue(title, "DOP_NUM");
                if (kvartal != docNum)
                {
                    errors.Add("Несовпадение периодов в имени файла и внутри: " + kvartal + " против " + docNum);
                }

                // Representative accounts skip both REG_NUM comparisons, against the account code
                // and against the file-name prefix.
                var isAccRepresantative = CourierAbonentFSSClient.isAccRepresantative(this.engine.LocalOrganization);

                // This mismatch stops the check immediately; the errors collected so far are not
                // shown.
                if (!isAccRepresantative && reg_num != engine.LocalOrganization.code)
                {
                    engine.getGUI().showErrorMessage("Рег. номер " + reg_num + " в документе не совпадает с рег. номером в настройках учетной записи!");
                    return false;
                }

                var fname = document.filename;
                var fregNum = fname.Split('_')[0]; // если файл создан в Courier (без платформы), но не из формы создания то код абонента в имени файла

                if (!isAccRepresantative && !fregNum.Equals(reg_num, StringComparison.InvariantCultureIgnoreCase)) // сравнение без учета регистра
                {
                    errors.Add($"Рег. номер в имени файла {fregNum} не совпадает с рег. номером в документе {reg_num}!");
                }

                if (String.IsNullOrWhiteSpace(reg_num))
                {
                    errors.Add("В файле не заполнен атрибут REG_NUM!");
                }

                // Without DOP_NUM, REG_NUM only has to appear somewhere in the file name as a
                // substring.
                if (String.IsNullOrWhiteSpace(dop_num) && (!fname.Contains(reg_num)))
                {
                    errors.Add("Атрибут REG_NUM в файле не соответствует имени файла!");
                }

                // With DOP_NUM and a non-empty account code, either number in the file name
                // suffices; without an account code, DOP_NUM itself must appear.
                if (!String.IsNullOrWhiteSpace(dop_num))
                {
                    if (!String.IsNullOrWhiteSpace(engine.LocalOrganization.code))
                    {
                        var isEquals = fname.Contains(dop_num) || fname.Contains(reg_num);
                        if (!isEquals)
                        {
                            errors.Add("Атрибуты DOP_NUM и REG_NUM в файле не соответствуют имени файла!");
                        }
                    }
                    else if (!fname.Contains(dop_num))
                    {
                        errors.Add("Атрибут DOP_NUM в файле не соответствует имени файла!");
                    }
                }
                //сравниваем р.н с регистрационным номером подписанного сертификата
                try
                {
                    CourierCert cert = CourierEngine.Instance.User.getCryptCert();
                    // When the user has no encryption certificate, the certificate comparison is
                    // skipped.
                    if (cert != null)
                    {
                        var x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(cert.CertFile);
                        var asnDic = MelveLin.util.ASN1Parser.parse(x509.Subject);
                        var certReg = MelveLin.util.ASN1Parser.getCustomOidValue(asnDic, "1.2.643.3.141.1.1");
                        if (!String.IsNullOrWhiteSpace(certReg))
                        {
                            certReg = certReg.Trim();
                            // A mismatch is reported only when neither DOP_NUM nor REG_NUM equals
                            // the trimmed OID value taken from the certificate subject.
                            if ((dop_num != certReg)&&(reg_num != certReg ))
                            {
                                string dop_nums = "", reg_nums = "";
                                if (!String.IsNullOrWhiteSpace(dop_num)) dop_nums = " DOP_NUM = {" + dop_num + " }";
                                if (!String.IsNullOrWhiteSpace(reg_num)) reg_nums = " REG_NUM = {" + reg_num + " }";
                                errors.Add("Номер страхователя, в назначенном для данной организации сертификате OID 1.2.643.3.141.1.1 = " + certReg +
                                    ", не соответствует номеру страхователя в самом файле:" +
                                    reg_nums + dop_nums );
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    engine.getGUI().showErrorMessage("Ошибка сверки данных файла с данными сертификата", ex);
                    return false;
                }

                string inn = XmlUtil.getAttrValue(title, "INN");
                if (String.IsNullOrWhiteSpace(inn))
                {
                    errors.Add("Атрибут INN в файле не заполнен!");
                }
                else
                {
                    // A 12-character INN with a leading "00" is reduced to 10 characters; for
                    // example, "007712345678" becomes "7712345678".
                    if ((inn.Length == 12)&&(inn.StartsWith("00")))
                        inn = inn.Substring(2, inn.Length-2);

                    string tMsg = TaxHelper.checkINN(inn);
                    if (!String.IsNullOrWhiteSpace(tMsg))
                    {
                        errors.Add("Произошла ошибка при проверке ИНН: " + tMsg);
                    }
                }

                // base.check uses this name as is, unless it is empty or equal to its own last
                // lookup, in which case it repeats the lookup.
                xsdName = getXsdName(version);
                if (errors.Count > 0)
                    CourierGUI.Instance.showWarningMessage(TextUtils.getCommaSeparatedList(errors, false, "\r\n"));

                bool result = errors.Count == 0;
                // The schema check runs even when business errors were found, so both stages can
                // report problems.
                result &= base.check(content);
                return result;
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage("Неожиданная ошибка проверки формата", ex);
                return false;
            }
        }
    }
}
