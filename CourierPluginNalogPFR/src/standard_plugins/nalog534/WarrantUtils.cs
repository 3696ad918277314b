/*
 * Assembles a warrant XML for a courier document from abonent records and 'Физлица' reference
 * entries, and removes an attached warrant. generateWarranInternal picks the tax-authority code
 * and calls generateWarrant. generateWarrant fills the document section by section: header and
 * dates, the represented person, the principal, the authorized representative and the optional
 * certifier. It then serializes the result into an in-memory file named after ИдФайл. Each section
 * reads one abonent and wraps any failure in an exception that names that abonent, so the user
 * knows which record to correct. The helpers share one rule: a 10-character code means an
 * organization and any other length a natural person.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class WarrantUtils
    {
        public static string DOVER_SCHEMA_NAME = "NO_DOVER_1_086_00_05_03_01.xsd";
        public static string ON_DOV_SCHEMA_NAME = "ON_DOV_1_890_00_05_02_01.xsd";

        /// <summary>
        /// Removes only the first attachment whose attDocType is "доверенность". Its DOC_SIGNATURES
        /// rows are deleted before the attachment itself, and the break means any further such
        /// attachments stay in place.
        /// </summary>
        public static void deleteWarrant(CourierDocument document)
        {
            foreach (CourierAttachment att in document.getAttachments())
            {
                if (att.attDocType == "доверенность")
                {
                    DBHelper.execute("delete from DOC_SIGNATURES where DS_ATT_ID=@param1", att.Id);
                    att.delete();
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the sender's INN, plus KPP when present, from the file name; the extension test
        /// ignores case. For a .TXT name, the first '_' part minus its first character is kept, and
        /// a 9-character second part is appended. For example, "A1234567890_123456789_x.txt" gives
        /// "1234567890123456789" (19 chars). Any other name returns its fifth '_' segment
        /// unchanged, so such a name needs at least five segments or the indexing throws.
        /// </summary>
        public static string getINNKPPFromFilename(string filename)
        {
            if (filename.ToUpper().EndsWith(".TXT"))
            {
                string[] physParts = filename.Split("_".ToCharArray());
                string result = physParts[0].Substring(1);
                if (physParts[1].Length == 9)
                    result += physParts[1];
                return result;
            }
            else
                return filename.Split("_".ToCharArray())[4];
        }

        /// <summary>
        /// Fills the WarrantDocument in five guarded sections. Each catch rethrows with a message
        /// naming the abonent whose data should be checked, and keeps the original exception as
        /// InnerException. xmlPredst is parsed in the first section and read again in the СвУпПред
        /// section, so that section depends on the first one having succeeded.
        /// </summary>
        public static WarrantDocument generateWarrant(CourierDocument doc, CourierAbonent predstLico, string taxCode1, string taxCode2, string prefix)
        {
            System.IFormatProvider culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            
            // Отправитель - ЮЛ или ИП
            CourierAbonent sender = doc.getSender();

            string filename = doc.filename;
            string senderINNKPPFromFilename = getINNKPPFromFilename(filename);
            // Only a 19-character INN+KPP string (a 10-digit INN and a 9-digit KPP) yields a KPP,
            // taken from index 10 onward. Any other length leaves it empty, and the СвУпПред
            // section then falls back to the sender's КПП property.
            string senderKPPFromFilename = senderINNKPPFromFilename.Length == 19 ? senderINNKPPFromFilename.Substring(10) : "";

            CourierAbonent recipient = doc.getRecipient();

            XmlDocument xmlPredst = new XmlDocument();
            WarrantDocument doverDoc = new WarrantDocument();

            // <ВерсПрог>, <ВерсФорм>, <ИдФайл>
            doverDoc.ВерсПрог = MelveLin.engine.GenericArmEngine.ProductFullName;
            doverDoc.ВерсФорм = ФайлВерсФорм.Item501;
            try
            {
                // Parsing extendedInfo first means a malformed value surfaces with the message
                // about this abonent's warrant tab. The parsed document is reused later for
                // ArrayOfСвПолн and ПодписантУП.
                xmlPredst.LoadXml(predstLico.extendedInfo);
                doverDoc.ИдФайл = generateIdFile(doc, sender, taxCode1, taxCode2, prefix);
                
                // <Документ>
                //     <СвУпПред>
                //             <ПолнДов НаимПраво="0" НаимВидПред="0"/>
                //         <СвПред ПрАдрЮЛ="0"/>
                //     </СвУпПред>
                doverDoc.Документ = new ФайлДокумент();
                doverDoc.Документ.КНД = ФайлДокументКНД.Item1166005;
                doverDoc.Документ.КодНО = taxCode2;
                doverDoc.Документ.УчСвДов = new ФайлДокументУчСвДов();
                doverDoc.Документ.УчСвДов.НомДовер = predstLico.getExtProperty("WarrantNum");

                // A warrant with no stored number is written as "БН".
                if (string.IsNullOrEmpty(doverDoc.Документ.УчСвДов.НомДовер))
                    doverDoc.Документ.УчСвДов.НомДовер = "БН";

                doverDoc.Документ.УчСвДов.ДатаНач = predstLico.getExtProperty("WarrantFromDate");
                string toDate = predstLico.getExtProperty("WarrantToDate");
                // ДатаОкон is left unset when WarrantToDate is empty, so the end date is optional,
                // while ДатаНач is copied as stored.
                if (!string.IsNullOrEmpty(toDate))
                    doverDoc.Документ.УчСвДов.ДатаОкон = toDate;
            }
            catch (Exception ex)
            {
                throw new Exception("Возможно, неполные или некорректные данные!\r\nПроверьте информацию в закладке Доверенность у абонента - Представляемого Лица.", ex);
            }

            // <СвПредст> 
            // это представляемое лицо - организация или ИП
            try
            {
                doverDoc.Документ.СвПредст = new ФайлДокументСвПредст();
                // A 10-character code selects the organization branch (НПЮЛ). Any other length,
                // such as 12, is treated as a person (НПФЛ) and must have complete identity data,
                // or getIdentityCard throws.
                if (predstLico.code.Length == 10)
                {
                    doverDoc.Документ.СвПредст.НПЮЛ = new СвЮрЛицо();
                    doverDoc.Документ.СвПредст.НПЮЛ.АдрРФ = WarrantUtils.getAddress(predstLico);
                    doverDoc.Документ.СвПредст.НПЮЛ.ИННЮЛ = predstLico.code;
                    doverDoc.Документ.СвПредст.НПЮЛ.КПП = predstLico.getExtProperty("КПП");
                    doverDoc.Документ.СвПредст.НПЮЛ.НаимОрг = predstLico.Name;
                    doverDoc.Документ.СвПредст.НПЮЛ.ОГРН = nullIfEmpty(predstLico.getExtProperty("ExtInfo/OGRN"));
                    doverDoc.Документ.СвПредст.НПЮЛ.СвРукОрг = new СвЮрЛицоСвРукОрг();
                    doverDoc.Документ.СвПредст.НПЮЛ.СвРукОрг.ФИО = getFIO(predstLico);
                    doverDoc.Документ.СвПредст.НПЮЛ.СвРукОрг.ИННФЛ = nullIfEmpty(predstLico.getExtProperty("ExtInfo/ИННФЛ"));
                }
                else
                {   // fl
                    doverDoc.Документ.СвПредст.НПФЛ = new СвФизЛицо();
                    doverDoc.Документ.СвПредст.НПФЛ.АдрРФ = WarrantUtils.getAddress(predstLico);
                    doverDoc.Документ.СвПредст.НПФЛ.ФИО = getFIO(predstLico);
                    doverDoc.Документ.СвПредст.НПФЛ.УдЛичн = getIdentityCard(predstLico, "СвПредст.НПФЛ.УдЛичн");
                    doverDoc.Документ.СвПредст.НПФЛ.Гражданство = nullIfEmpty(predstLico.getExtProperty("ExtInfo/Гражданство"));
                    doverDoc.Документ.СвПредст.НПФЛ.ДатаРожд = nullIfEmpty(predstLico.getExtProperty("ExtInfo/ДатаРождения"));
                    doverDoc.Документ.СвПредст.НПФЛ.ИННФЛ = nullIfEmpty(predstLico.getExtProperty("ExtInfo/ИННФЛ"));
                    doverDoc.Документ.СвПредст.НПФЛ.ОГРНИП = nullIfEmpty(predstLico.getExtProperty("ExtInfo/OGRN"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Возможно, неполные или некорректные данные!\r\nПроверьте информацию у абонента - Представляемого Лица.", ex);
            }

            // <СвДовер>
            try
            {
                doverDoc.Документ.СвДовер = new ФайлДокументСвДовер();
                // Item1 stays when the represented person has no DoveritelInn, and no СвЮЛФЛ is
                // written then. Otherwise it is replaced by Item2 or Item3 below.
                doverDoc.Документ.СвДовер.ПрДов = ФайлДокументСвДоверПрДов.Item1;
                string doverInn = predstLico.getExtProperty("DoveritelInn");
                string doverAbnId = predstLico.getExtProperty("DoveritelAbnId");
                if (!string.IsNullOrEmpty(doverInn))
                {
                    // A stored DoveritelAbnId takes precedence, and the INN is used for lookup
                    // only when no ID is set. Both queries are restricted to abonents of type
                    // "Доверитель", so a matching code of another type gives null and the error
                    // below.
                    CourierAbonent doverAbn = !string.IsNullOrEmpty(doverAbnId) ?
                    AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1 AND ABN_TYPE=@param2", doverAbnId, "Доверитель") :
                    AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE=@param2", doverInn, "Доверитель");
                    if (doverAbn == null)
                        throw new Exception("Не найден доверитель с ИНН " + doverInn + ".");

                    XmlDocument xmlDoverAbn = new XmlDocument();
                    // DoveritelType "2" gives Item2; any other value, including empty, gives
                    // Item3.
                    doverDoc.Документ.СвДовер.ПрДов = doverAbn.getExtProperty("DoveritelType") == "2"
                            ? ФайлДокументСвДоверПрДов.Item2 : ФайлДокументСвДоверПрДов.Item3;
                    doverDoc.Документ.СвДовер.СвЮЛФЛ = new ФайлДокументСвДоверСвЮЛФЛ();
                    if (doverAbn.code.Length == 10)
                    {
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ = new СвЮрЛицо();
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.АдрРФ = WarrantUtils.getAddress(doverAbn);
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.ИННЮЛ = doverAbn.code;
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.КПП = doverAbn.getExtProperty("КПП");
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.НаимОрг = doverAbn.Name;
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.ОГРН = doverAbn.getExtProperty("ExtInfo/OGRN");
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.СвРукОрг = new СвЮрЛицоСвРукОрг();
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.СвРукОрг.ФИО = WarrantUtils.getFIO(doverAbn);
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ЮЛ.СвРукОрг.ИННФЛ = nullIfEmpty(doverAbn.getExtProperty("ExtInfo/ИННФЛ"));

                        // An organization principal with an FIOFL key also gets an ФЛ block beside
                        // ЮЛ. That block is filled from the first matching 'Физлица' reference
                        // entry.
                        string doverFLGUID = doverAbn.getExtProperty("FIOFL").Trim();
                        if (doverFLGUID.Length > 0)
                        {
                            Courier.NET.engine.CourierEngine engine = Courier.NET.engine.CourierEngine.Instance;
                            // Single quotes in the key are doubled because the key is placed
                            // inside a quoted literal in the REF_KEY filter string.
                            List<CourierRefEntry> doverFL = engine.Reference.getAllEntries("Физлица", string.Format("REF_KEY='{0}'", doverFLGUID.Replace("'", "''")));
                            if (doverFL.Count == 0)
                                throw new Exception("ФЛ Доверителя " + XmlUtil.getAttrValue(xmlPredst.SelectSingleNode("extInfo/FIOFL"), "Text", xmlPredst.SelectSingleNode("extInfo/FIOFL").InnerText) + " не обнаружен в справочнике 'Физлица'!");
                            CourierRefEntry doverFLRef = doverFL[0];
                            string doverFLId = doverFLRef.Key;
                            doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ = new СвФизЛицо();
                            WarrantUtils.fillFLData(doverFLRef, doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ);
                        }
                    }
                    else
                    {   // fl
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ = new СвФизЛицо();
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.АдрРФ = WarrantUtils.getAddress(doverAbn);
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.ФИО = getFIO(doverAbn);
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.УдЛичн = getIdentityCard(doverAbn, "СвДовер.СвЮЛФЛ.ФЛ.УдЛичн");
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.Гражданство = nullIfEmpty(doverAbn.getExtProperty("ExtInfo/Гражданство"));
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.ДатаРожд = nullIfEmpty(doverAbn.getExtProperty("ExtInfo/ДатаРождения"));
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.ИННФЛ = nullIfEmpty(doverAbn.getExtProperty("ExtInfo/ИННФЛ"));
                        doverDoc.Документ.СвДовер.СвЮЛФЛ.ФЛ.ОГРНИП = nullIfEmpty(doverAbn.getExtProperty("ExtInfo/OGRN"));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Возможно, неполные или некорректные данные!\r\nПроверьте информацию у абонента-Доверителя.", ex);
            }

            // <СвУпПред>
            try
            {
                doverDoc.Документ.СвУпПред = new ФайлДокументСвУпПред();
                // возьмём мета-догументы
                XmlNode metaDocNode = xmlPredst.SelectSingleNode("/extInfo/ArrayOfСвПолн");
                if (metaDocNode != null)
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(List<СвПолн>));
                    StringReader reader = new StringReader(metaDocNode.OuterXml);
                    List<СвПолн> metaDocs = (List<СвПолн>)xmlSer.Deserialize(reader);
                    if (metaDocs.Count == 0)
                        throw new Exception("Не заданы места осуществления полномочий!");
                    doverDoc.Документ.СвУпПред.ПолнДов = metaDocs.ToArray();
                }
                else
                    throw new Exception("Не заданы места осуществления полномочий!");

                doverDoc.Документ.СвУпПред.СвПред = new ФайлДокументСвУпПредСвПред();
                // For an organization sender, СвОрг prefers the KPP taken from the file name over
                // the abonent's КПП property. An empty СведФизЛ is still created so the signer can
                // be filled in below.
                if (sender.code.Length == 10)
                {
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг = new ФайлДокументСвУпПредСвПредСвОрг();
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг.АдрРФ = WarrantUtils.getAddress(sender);
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг.ИННЮЛ = sender.code;
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг.КПП = string.IsNullOrEmpty(senderKPPFromFilename) ? sender.getExtProperty("КПП") : senderKPPFromFilename;
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг.НаимОрг = sender.Name;
                    doverDoc.Документ.СвУпПред.СвПред.СвОрг.ОГРН = nullIfEmpty(sender.getExtProperty("ExtInfo/OGRN"));
                    
                    doverDoc.Документ.СвУпПред.СвПред.СведФизЛ = new СвФизЛицо();
                }
                else
                {
                    // For a person sender, ОГРНИП and ИННФЛ are set here first. The abonent
                    // overload of fillFLData keeps ОГРНИП but overwrites ИННФЛ with ExtInfo/ИННФЛ,
                    // which may be null. The reference-entry overload overwrites both.
                    doverDoc.Документ.СвУпПред.СвПред.СведФизЛ = new СвФизЛицо();
                    doverDoc.Документ.СвУпПред.СвПред.СведФизЛ.ОГРНИП = nullIfEmpty(sender.getExtProperty("ExtInfo/OGRN"));
                    doverDoc.Документ.СвУпПред.СвПред.СведФизЛ.ИННФЛ = nullIfEmpty(sender.code);
                }
                // A non-empty ПодписантУП GUID in the represented person's extInfo makes the
                // signer a 'Физлица' reference entry. Otherwise the sender abonent's own person
                // data fills СведФизЛ.
                XmlNode signaturyUP = xmlPredst.SelectSingleNode("extInfo/ПодписантУП");
                if (signaturyUP != null && signaturyUP.InnerText != "")
                {
                    // следует определить руководителя ЮЛ
                    CourierRefEntry refSignUP = Courier.NET.engine.CourierEngine.Instance.Reference.get(signaturyUP.InnerText, "Физлица");
                    if (refSignUP == null)
                        throw new Exception("Не удалось обнаружить Физлицо-Подписанта в справочники Физлиц по GUID=" + signaturyUP.InnerText);

                    fillFLData(refSignUP, doverDoc.Документ.СвУпПред.СвПред.СведФизЛ);
                }
                else
                {
                    // либо от имени ФЛ, либо от СМ
                    fillFLData(sender, doverDoc.Документ.СвУпПред.СвПред.СведФизЛ);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Возможно, неполные или некорректные данные!\r\nПроверьте информацию у абонента - Уполномоченного представителя.", ex);
            }

            // <Удостов>
            try
            {
                string certifierInn = predstLico.getExtProperty("CertifierInn");
                string certifierAbnId = predstLico.getExtProperty("CertifierAbnId");
                // The certifier block is optional: without a CertifierInn no Удостов is created.
                // The lookup follows the same ID-before-INN rule as the principal, restricted to
                // type "Удостоверитель".
                if (!string.IsNullOrEmpty(certifierInn))
                {
                    CourierAbonent certifAbn = !string.IsNullOrEmpty(certifierAbnId) ?
                        AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1 AND ABN_TYPE=@param2", certifierAbnId, "Удостоверитель") :
                        AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE=@param2", certifierInn, "Удостоверитель");

                    if (certifAbn == null)
                        throw new Exception("Не найден удостоверитель с ИНН " + certifierInn + ".");

                    doverDoc.Документ.Удостов = new ФайлДокументУдостов();

                    // An organization certifier fills both СвОрган and СвФизЛиц, the latter from
                    // the same abonent's name, address and ИННФЛ. A person certifier fills only
                    // СвФизЛиц.
                    if (certifAbn.code.Length == 10)
                    {
                        doverDoc.Документ.Удостов.СвОрган = new ФайлДокументУдостовСвОрган();
                        doverDoc.Документ.Удостов.СвОрган.ИННЮЛ = certifAbn.code;
                        doverDoc.Документ.Удостов.СвОрган.КПП = certifAbn.getExtProperty("КПП");
                        doverDoc.Документ.Удостов.СвОрган.НаимОрг = certifAbn.Name;
                        doverDoc.Документ.Удостов.СвОрган.ОГРН = nullIfEmpty(certifAbn.getExtProperty("ExtInfo/OGRN"));

                        doverDoc.Документ.Удостов.СвФизЛиц = new ФайлДокументУдостовСвФизЛиц();
                        doverDoc.Документ.Удостов.СвФизЛиц.АдрРФ = WarrantUtils.getAddress(certifAbn);
                        doverDoc.Документ.Удостов.СвФизЛиц.ФИО = getFIO(certifAbn);
                        doverDoc.Документ.Удостов.СвФизЛиц.ИННФЛ = nullIfEmpty(certifAbn.getExtProperty("ExtInfo/ИННФЛ"));
                    }
                    else
                    {   // fl
                        doverDoc.Документ.Удостов.СвФизЛиц = new ФайлДокументУдостовСвФизЛиц();
                        doverDoc.Документ.Удостов.СвФизЛиц.АдрРФ = WarrantUtils.getAddress(certifAbn);
                        doverDoc.Документ.Удостов.СвФизЛиц.ФИО = getFIO(certifAbn);
                        doverDoc.Документ.Удостов.СвФизЛиц.ИННФЛ = nullIfEmpty(certifAbn.getExtProperty("ExtInfo/ИННФЛ"));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Возможно, неполные или некорректные данные!\r\nПроверьте информацию у абонента-Удостоверителя.", ex);
            }

            return doverDoc;
        }
        
        /// <summary>
        /// Fills a person block from abonent extended properties and leaves ОГРНИП untouched, so a
        /// value set earlier survives. Missing identity data is always reported under the label
        /// "СвУпПред.СвПред.СведФизЛ".
        /// </summary>
        public static void fillFLData(CourierAbonent sender, СвФизЛицо fl)
        {
            fl.АдрРФ = WarrantUtils.getAddress(sender);
            fl.ФИО = getFIO(sender);
            fl.УдЛичн = getIdentityCard(sender, "СвУпПред.СвПред.СведФизЛ");
            fl.Гражданство = nullIfEmpty(sender.getExtProperty("ExtInfo/Гражданство"));
            fl.ДатаРожд = nullIfEmpty(sender.getExtProperty("ExtInfo/ДатаРождения"));
            fl.ИННФЛ = nullIfEmpty(sender.getExtProperty("ExtInfo/ИННФЛ"));
        }
        /// <summary>
        /// Fills a person block from a 'Физлица' reference entry. Address and identity come from
        /// the tab-separated Val4, and the rest from named columns. Every field, ОГРНИП included,
        /// is overwritten, and empty columns become null.
        /// </summary>
        public static void fillFLData(CourierRefEntry entry, СвФизЛицо fl)
        {
            fl.АдрРФ = WarrantUtils.getAddress(entry);
            fl.ФИО = getFIO(entry);
            fl.УдЛичн = getIdentityCard(entry);

            fl.ДатаРожд = nullIfEmpty(entry.getColumnValue("Дата рождения"));
            fl.Гражданство = nullIfEmpty(entry.getColumnValue("Гражданство"));
            fl.ИННФЛ = nullIfEmpty(entry.getColumnValue("ИНН"));
            fl.ОГРНИП = nullIfEmpty(entry.getColumnValue("ОГРН"));
        }

        /// <summary>
        /// Maps only the empty string to null. Null passes through unchanged, and whitespace-only
        /// text is kept as is.
        /// </summary>
        public static string nullIfEmpty(string str)
        {
            if (str == "")
                return null;
            return str;
        }

        //AA_KOD_NO(H)_INN_KPP(DD)_20030501_GUID(03C59E05BFFF42809177C7ABB1ED8BDC)
        public static string generateIdFile(CourierDocument doc, CourierAbonent sender, string TaxCode1, string TaxCode2, string prefix)
        {
            // The prefix is joined without a separator, so it must carry its own trailing one. For
            // example, prefix "AA_" with codes "0001" and "0002" and file INN+KPP
            // "1234567890123456789" gives "AA_0001_0002_1234567890123456789_<yyyyMMdd>_<GUID>".
            // The date comes from the local clock at call time.
            return prefix +
                TaxCode1 + "_" +
                TaxCode2 + "_" +
                getINNKPPFromFilename(doc.filename) + "_" +
                DateTime.Now.ToString("yyyyMMdd") + "_" +
                doc.GUID;
        }

        private static АдрРФТип getAddress1(CourierRefEntry fl)
        {
            АдрРФТип addr = new АдрРФТип();
            addr.Индекс = nullIfEmpty(fl.getColumnValue("Индекс"));
            addr.КодРегион = fl.getColumnValue("Код рег");
            addr.Район = nullIfEmpty(fl.getColumnValue("Район"));
            return addr;
        }

        /// <summary>
        /// Район, НаселПункт and Улица are the name, a space and the matching type property; Street
        /// "X" with StreetType "Y" gives "X Y", and an empty type leaves a trailing space. Город is
        /// the Value of the 'Cities' entry keyed by the stored City, and stays unset when no entry
        /// is found. КодРегион is copied even when empty.
        /// </summary>
        public static АдрРФТип getAddress(CourierAbonent abonent)
        {
            АдрРФТип addr = new АдрРФТип();
            addr.Индекс = nullIfEmpty(abonent.getExtProperty("ExtInfo/Address/Index"));
            addr.КодРегион = abonent.getExtProperty("ExtInfo/Address/RegionCode");
            string district = nullIfEmpty(abonent.getExtProperty("ExtInfo/Address/District"));
            if (district != null)
                addr.Район = district + " " + abonent.getExtProperty("Address/DistrictType");
            string city = abonent.getExtProperty("ExtInfo/Address/City");
            CourierRefEntry cityRefEntry = Courier.NET.engine.CourierEngine.Instance.Reference.get(city, "Cities");
            if (cityRefEntry != null)
                addr.Город = cityRefEntry.Value;
            string src2 = abonent.getExtProperty("ExtInfo/Address/Locality");
            if (src2 != "") addr.НаселПункт = src2 + " " + abonent.getExtProperty("Address/LocalityType");

            string src3 = abonent.getExtProperty("ExtInfo/Address/Street");
            if (src3 != "") addr.Улица = src3 + " " + abonent.getExtProperty("Address/StreetType");

            addr.Дом = nullIfEmpty(abonent.getExtProperty("ExtInfo/Address/House"));
            addr.Корпус = nullIfEmpty(abonent.getExtProperty("ExtInfo/Address/Corp"));
            addr.Кварт = nullIfEmpty(abonent.getExtProperty("ExtInfo/Address/Apartment"));

            return addr;
        }

        /// <summary>
        /// Имя and Фамилия are copied even when empty; only an empty Отчество becomes null.
        /// </summary>
        public static ФИОТип getFIO(CourierAbonent abonent)
        {
            ФИОТип fio = new ФИОТип();
            fio.Имя = abonent.getExtProperty("ExtInfo/FirstName1");
            fio.Отчество = nullIfEmpty(abonent.getExtProperty("ExtInfo/MiddleName1"));
            fio.Фамилия = abonent.getExtProperty("ExtInfo/LastName1");
            return fio;
        }

        /// <summary>
        /// Applies the same rule as getFIO to plain strings: only an empty patronymic is turned
        /// into null.
        /// </summary>
        public static ФИОТип getFIO1(string lastname, string firstname, string patronimic)
        {
            ФИОТип fio = new ФИОТип();
            fio.Имя = firstname;
            fio.Отчество = nullIfEmpty(patronimic);
            fio.Фамилия = lastname;
            return fio;
        }

        /// <summary>
        /// Normalizes the series/number through TaxHelper, using the document kind code, before
        /// validating. Kind, series/number and issue date must all be non-empty. Otherwise the
        /// message naming readableFLTagName is shown in the GUI and then thrown, and
        /// generateWarrant wraps it again.
        /// </summary>
        private static УдЛичнФЛТип getIdentityCard(CourierAbonent abonent, string readableFLTagName)
        {
            УдЛичнФЛТип ulf = new УдЛичнФЛТип();
            ulf.КодВидДок = abonent.getExtProperty("ExtInfo/УЛ/КодВидДок");
            ulf.СерНомДок = abonent.getExtProperty("ExtInfo/УЛ/СерНом");
            ulf.ДатаДок = abonent.getExtProperty("ExtInfo/УЛ/ДатаВыдачи");
            // нормализация серии и номера паспорта
            ulf.СерНомДок = TaxHelper.reformatPassportRFSeriaNumber(ulf.СерНомДок, ulf.КодВидДок);

            ulf.ВыдДок = abonent.getExtProperty("ExtInfo/УЛ/ВыдДок");
            ulf.КодВыдДок = nullIfEmpty(abonent.getExtProperty("ExtInfo/УЛ/КодВыдДок"));

            if (!(!string.IsNullOrEmpty(ulf.КодВидДок) &&
                !string.IsNullOrEmpty(ulf.СерНомДок) && 
                !string.IsNullOrEmpty(ulf.СерНомДок) && 
                !string.IsNullOrEmpty(ulf.ДатаДок)))
            {
                string msg = "Не заполнены данные об удостоверении личности физлица для блока '" + readableFLTagName + "'";
                Courier.NET.GUI.CourierGUI.Instance.showErrorMessage(msg);
                throw new Exception(msg);
            }

            return ulf;
        }

        /// <summary>
        /// Reads the address from the tab-separated Val4 of a 'Физлица' entry, using fields 4 to 12
        /// in order. Val4 needs at least 13 fields or the indexing throws. Only КодРегион keeps an
        /// empty value instead of null.
        /// </summary>
        public static АдрРФТип getAddress(CourierRefEntry entry)
        {
            string[] addrParts = entry.Val4.Split("\t".ToCharArray());
            АдрРФТип addr = new АдрРФТип();
            addr.Индекс = nullIfEmpty(addrParts[4]); // Индекс = 6 символов (АдрРФТип) = Индекс2 (справочник ФЛ)
            addr.КодРегион = addrParts[5]; // Код регионв = Код2 (справочник ФЛ)
            addr.Район = nullIfEmpty(addrParts[6]);
            addr.Город = nullIfEmpty(addrParts[7]);
            addr.НаселПункт = nullIfEmpty(addrParts[8]);
            addr.Улица = nullIfEmpty(addrParts[9]);
            addr.Дом = nullIfEmpty(addrParts[10]);
            addr.Корпус = nullIfEmpty(addrParts[11]);
            addr.Кварт = nullIfEmpty(addrParts[12]);
            return addr;
        }

        /// <summary>
        /// In 'Физлица' entries, Value holds the surname, Val2 the first name and Val3 the
        /// patronymic.
        /// </summary>
        public static ФИОТип getFIO(CourierRefEntry entry)
        {
            ФИОТип fio = new ФИОТип();
            fio.Фамилия = entry.Value;
            fio.Имя = entry.Val2;
            fio.Отчество = nullIfEmpty(entry.Val3);
            return fio;
        }

        /// <summary>
        /// Берём удост. личности из справочника физлиц
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private static УдЛичнФЛТип getIdentityCard(CourierRefEntry entry)
        {
            // Identity fields continue the same Val4 layout at indices 13 to 17, so Val4 needs 18
            // fields. Unlike the abonent overload, nothing is validated here and no message is
            // shown.
            string[] parts = entry.Val4.Split("\t".ToCharArray());
            УдЛичнФЛТип ulf = new УдЛичнФЛТип();
            ulf.КодВидДок = parts[13];
            ulf.СерНомДок = TaxHelper.reformatPassportRFSeriaNumber(parts[14], parts[13]); ;
            ulf.ДатаДок = parts[15];
            ulf.ВыдДок = parts[16];
            ulf.КодВыдДок = nullIfEmpty(parts[17]);
            return ulf;
        }

        /// <summary>
        /// Any failure from generateWarrant is rethrown with "Ошибка генерации файла доверенности!"
        /// placed before the inner message. The result is serialized with XmlUtil into a MemoryFile
        /// named ИдФайл plus ".xml".
        /// </summary>
        public static MemoryFile generateWarranInternal(CourierDocument document, CourierAbonent predstLico,
            string taxcode1, string taxcode2, string doverFilenamePrefix)
        {
            WarrantDocument doverStruct = null;
            try
            {
                // With OneWindowMode set to "TRUE" (case-insensitive), the caller's taxcode2 is
                // used. Otherwise the document recipient's code replaces it, falling back to
                // taxcode2 when there is no recipient. The chosen code becomes КодНО and the
                // second code in ИдФайл.
                string localTaxCode2 = (Courier.NET.engine.CourierEngine.Instance.getSetting("MailServer", "OneWindowMode", "FALSE")
                    .Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                    ? taxcode2 : document.recipient == null ? taxcode2 : document.recipient.code;
                doverStruct = WarrantUtils.generateWarrant(document, predstLico, taxcode1, localTaxCode2, doverFilenamePrefix);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка генерации файла доверенности!\r\n" + ex.Message, ex);
            }
            byte[] outBuffer;
            outBuffer = XmlUtil.serialize(doverStruct);

            string targetFileName = doverStruct.ИдФайл + ".xml";
            MemoryFile doverFile = new MemoryFile(targetFileName, outBuffer);
            return doverFile;
        }

    }
}
