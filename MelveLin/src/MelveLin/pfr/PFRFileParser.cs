/*
 * Reads one XML packet, from a file path or from a byte array, and fills a set of public string
 * fields from its tags: packet type, form, root element, format version, reporting year, quarter
 * and period, registration number and correction number. It also builds a readable description
 * from those fields. The constructor does all of this in a fixed order (type, form, period code,
 * registration number, year and period, creation year, correction number, description), and later
 * steps read values that earlier steps set or overwrote. The description lookup uses a static
 * dictionary loaded from a properties file the first time a parser is built and shared by all
 * later instances. Static helpers map a type and form pair to a packet code or a caption, and
 * rewrite raw bytes to drop one namespace declaration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using MelveLin.util;
using System.Globalization;
using System.IO;

namespace MelveLin.pfr {
    /// <summary>
    /// Each instance holds one parsed packet. Every public field is set only in the constructor, so
    /// the fields are meaningful only after construction. The only shared state is pfrDocTypes.
    /// </summary>
    public class PFRFileParser {
        //Тип документа для вложений ВЕДОМОСТЬ_УПЛАТЫ
        public const string DOCTYPE_VEDOMOST_UPLATY = "ВЕДОМОСТЬ_УПЛАТЫ";
        /// <summary>
        /// Типы документов, встречающиеся в ИС XML
        /// </summary>
        public const string DOCTYPE_IS_SZV41 = "ИС_СЗВ-4-1";
        /// <summary>
        /// getAttDocType maps this type and DOCTYPE_IS_SZV41 to the same code, while
        /// getPacketDescription gives each its own caption in parentheses.
        /// </summary>
        public const string DOCTYPE_IS_SZV42 = "ИС_СЗВ-4-2";
        /// <summary>
        /// заявление о добровольном вступлении в правоотношения в целях уплаты ДСВ
        /// </summary>
        public const string DOCTYPE_ZAYAV_DSV = "ЗАЯВЛЕНИЕ_О_ДОБРОВОЛЬНОМ_ВСТУПЛЕНИИ_В_ПРАВООТНОШЕНИЯ_В_ЦЕЛЯХ_УПЛАТЫ_ДСВ";
        // реестр ДСВ по заявлениям о добровольном вступлении в правоотношения в целях уплаты ДСВ
        public const string DOCTYPE_REESTR_DSV = "РЕЕСТР_ДСВ_РАБОТОДАТЕЛЬ";
        // Типы пачек, приходящих от работодателей формируются из тегов DocType и DocForm.
        // Пачка РСВ DOCTYPE_RASCHET_RSV+DOCFORM_RSV_1 или DOCFORM_RSV_2
        public const string DOCTYPE_PACHKA_RSV = "ПАЧКА_РСВ";
        // 3-ие типа описи пришедшие в Пачке РСВ
        public const string DOCTYPE_PACHKA_SPV = "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ";
        public const string DOCTYPE_PACHKA_SPV2 = "СВЕДЕНИЯ_О_СТРАХОВОМ_СТАЖЕ_ЗЛ_ДЛЯ_УСТАНОВЛЕНИЯ_ПЕНСИИ";
        /// <summary>
        /// The two helpers match this prefix with StartsWith, so DOCTYPE_OLD_IS_SZV1,
        /// DOCTYPE_OLD_IS_SZV3 and any other type beginning with it take the same branch.
        /// </summary>
        public const string DOCTYPE_OLD_IS_SZV = "СТАРЫЕ_ИС_СЗВ";  // СЗВ-1 и СЗВ-3, до 1.07.2012
        public const string DOCTYPE_OLD_IS_SZV1 = "СТАРЫЕ_ИС_СЗВ-1";
        public const string DOCTYPE_OLD_IS_SZV3 = "СТАРЫЕ_ИС_СЗВ-3";
        public const string DOCTYPE_OLD_SVOD_VEDOMOST = "СВОДНАЯ_ВЕДОМОСТЬ";
        /// <summary>
        /// When no ТипДокумента tag is present, the constructor also looks for an element with
        /// exactly this name directly under ПачкаВходящихДокументов and uses this value as docType.
        /// </summary>
        public const string DOCTYPE_SZV_6_4 = "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ";
        // АДВ-1
        public const string DOCTYPE_ADV_1 = "АНКЕТА_ЗЛ";
        // АДВ-2
        public const string DOCTYPE_ADV_2 = "ЗАЯВЛЕНИЕ_ОБ_ОБМЕНЕ";
        // АДВ-3
        public const string DOCTYPE_ADV_3 = "ЗАЯВЛЕНИЕ_О_ДУБЛИКАТЕ";
        // Типы Пачек того, что генерирует ЦА (пачки описи с документами, входящими в пачку) из тегов F1+F10 
        // Пачка ЗВУК - выбор УК
        public const string DOCTYPE_ZVUK = "ЗАЯВЛЕНИЕ_О_ВЫБОРЕ_УК";

        // для туннельного протокола v.1
        // Пачка ИС  - следует искать документы по документу описи
        public const string DOCTYPE_SZVK = "СЗВ-К";
        /// <summary>
        /// These values serve both as docType values and as element names. When no type tag is
        /// read, the constructor probes them with isNodeExist and takes the first match.
        /// </summary>
        public const string DOCTYPE_SZVM = "СЗВ-М";
        public const string DOCTYPE_SZV_STAZH = "СЗВ-СТАЖ";
        public const string DOCTYPE_SZV_KORR = "СЗВ-КОРР";
        public const string DOCTYPE_SZV_ISH = "СЗВ-ИСХ";
        public const string DOCTYPE_SZV_TD = "СЗВ-ТД";
        public const string DOCTYPE_SZV_DSO = "СЗВ-ДСО";
        /// <summary>
        /// EFS-1 is the first name probed in the fallback chain, so a file that also contains
        /// another listed element is still typed as EFS-1.
        /// </summary>
        public const string DOCTYPE_EFS1 = "ЕФС-1";
        // Пачка ИС  - следует искать документы по документу описи
        public const string DOCTYPE_ADV1_EDO = "АДВ-1";
        /// <summary>
        /// In the forced description list, ADV2_EDO is included but ADV1_EDO and ADV3_EDO are not,
        /// so those two can still get period-suffixed or generic descriptions.
        /// </summary>
        public const string DOCTYPE_ADV2_EDO = "АДВ-2";
        public const string DOCTYPE_ADV3_EDO = "АДВ-3";
        // Пачка ЗППВ - заявление о предоставлении чисел
        public const string DOCTYPE_ZPPV = "ЗППВ";
        // Пачка СППВ- предоставлениe чисел
        public const string DOCTYPE_SPPV = "СППВ";
        // Пачка ЗПЭД с документом передачи электронного документа
        public const string DOCTYPE_ZPED = "ЗПЭД";

        // Пачка УПУП - документы подтверждающие право на ЭЦП
        public const string DOCTYPE_UPUP = "УПУП";

        // Пачка УПРУП - запрос на отмену сертификата
        public const string DOCTYPE_UPRUP = "УПРУП";

        // ОДВ-1 корректировка АДВ
        public const string DOCTYPE_ODV_1 = "ОДВ-1";
        // for type protocol v.2 (он же ЭДПФР)
        public const string EDPFR_ROOT_TAG = "ЭДПФР";

        //ЭДПФР НПФ
        public const string DOCTYPE_NPF_VYBOR = "ЗАЯВЛЕНИЕ_О_ВЫБОРЕ_НПФ";
        /// <summary>
        /// getAttDocType maps all four NPF types to DOCCODE_PACHKA_ZPF, and getPacketDescription
        /// gives all four the same caption.
        /// </summary>
        public const string DOCTYPE_NPF_PEREHOD = "ЗАЯВЛЕНИЕ_О_ПЕРЕХОДЕ_ИЗ_НПФ";
        public const string DOCTYPE_NPF_SMENA = "ЗАЯВЛЕНИЕ_О_СМЕНЕ_НПФ";
        public const string DOCTYPE_NPF_UVED = "УВЕДОМЛЕНИЕ_НПФ";

        /// <summary>
        /// Пачка расчетов по вновь введенным взносам ЛЭВС
        /// </summary>
        public const string DOCTYPE_PACHKA_RV3 = "РАСЧЕТ_ПО_ВЗНОСАМ_ПО_ДОПОЛНИТЕЛЬНОМУ_ТАРИФУ_ЛЭВС";
        /// <summary>
        /// опись передаваемая страхователем
        /// </summary>
        public const string DOCTYPE_OPIS_SVED = "ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ";
        // Пачка документов СПЕВ-1 и СПЕВ-2
        public const string DOCTYPE_SVED_VZNOS_STAZ = "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ";
        /// <summary>
        /// When this is the docType, or when docForm is DOCFORM_SZV_6_3, the year is read from the
        /// first ОтчетныйГод element and the readable period becomes "00-" plus that year.
        /// </summary>
        public const string DOCTYPE_SVED_SUMMA_VYPLAT_VOZNAG = "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_ВОЗНАГРАЖДЕНИЙ";
        // для пачек сведений о страховом стаже
        public const string DOCTYPE_PART_6 = "пачкаСВВ";
        // для пачек сведений о страховом стаже, берется из тега F1
        public const string DOCTYPE_SVED_STRAH_STAJ = "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ";
        // СПВ-1
        public const string DOCTYPE_PACHKA_DSV = "пачкаДСВ";

        /// <summary>
        /// доключенные в пачку DOCTYPE_PACHKA_RSV
        /// </summary>
        public const string DOCTYPE_RSV2_2014 = "РСВ2_2014"; // F10
        /// <summary>
        /// This is stored as docForm when exactly one РСВ-2 element exists. Because docForm equals
        /// it, the НомерКорректировки lookup is skipped, which keeps the НомерУточнения value read
        /// at that point.
        /// </summary>
        public const string DOCTYPE_RSV2_2015 = "РСВ2_2015"; // F10
        // Типы Пачек документов из архива, в применении к ЭДПФР
        public const string DOCCODE_PACHKA_ADV = "пачкаАДВ";  // F1
        /// <summary>
        /// These are the codes getAttDocType returns. When no rule matches, it returns docType
        /// unchanged, so callers can receive values outside this list.
        /// </summary>
        public const string DOCCODE_QUASI_PACHKA_ADV = "пачкаАДВ10"; // F10
        public const string DOCCODE_PACHKA_IS = "пачкаИС";
        public const string DOCCODE_PACHKA_DSV = "пачкаДСВ";
        public const string DOCCODE_REESTR_DSV = "реестрДСВ";
        public const string DOCCODE_PACHKA_ZPF = "пачкаЗПФ";
        public const string DOCCODE_PACHKA_ZVUK = "пачкаЗВУК";
        public const string DOCCODE_PACHKA_RSV = "пачкаРСВ";
        public const string DOCCODE_PACHKA_SZV = "пачкаСЗВ";
        public const string DOCCODE_PACHKA_SVV = "пачкаСВВ";
        public const string DOCCODE_PACHKA_OPIS = "пачкаОпись";
        // DOCFORM

        /// <summary>
        /// DOCFORM / DOCTYPE
        /// </summary>
        public const string DOCFORM_ADV_6_2 = "АДВ-6-2";
        /// <summary>
        /// getAttDocType maps all four SZV-6 forms to DOCCODE_PACHKA_IS. The constructor sets three
        /// of them itself, based on which inventory element is present.
        /// </summary>
        public const string DOCFORM_SZV_6_1 = "СЗВ-6-1";
        public const string DOCFORM_SZV_6_2 = "СЗВ-6-2";
        public const string DOCFORM_SZV_6_3 = "СЗВ-6-3";
        public const string DOCFORM_SZV_6_4 = "СЗВ-6-4";
        // Страховое свидетельство
        public const string DOCFORM_SPV_1 = "СПВ-1";
        /// <summary>
        /// Only DOCFORM_SPV_1 is tested by form in getAttDocType, where it yields
        /// DOCCODE_PACHKA_SVV.
        /// </summary>
        public const string DOCFORM_SPV_2 = "СПВ-2";

        /// <summary>
        /// The constructor assigns these when the КФХ root or the 2014 root is found. That replaces
        /// whatever ВидФормы supplied.
        /// </summary>
        public const string DOCFORM_RSV_1 = "РСВ-1";
        public const string DOCFORM_RSV_2 = "РСВ-2";
        // ROOT_TAG
        /// <summary>
        ///  ROOT_TAG ПАЧКА_РСВ
        /// </summary>
        public const string ROOT_RSV_OLD = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ"; // 2010 и 2011
        /// <summary>
        /// The 2010 to 2015 roots, plus RSV2_OLD and RSV2_2013, are looked up only as direct
        /// children of ПачкаВходящихДокументов, and only while docType is still empty.
        /// </summary>
        public const string ROOT_RSV_2012 = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2012_ГОДА";
        public const string ROOT_RSV_2013 = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2013_ГОДА";
        public const string ROOT_RSV_2014 = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2014";
        public const string ROOT_RSV_2015 = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2015";
        public const string ROOT_RSV2_OLD = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_НЕ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ";
        public const string ROOT_RSV2_2013 = "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ГЛАВАМИ_КФХ";
        /// <summary>
        /// These two are matched with GetElementsByTagName, which searches the whole document. The
        /// match must be exactly one element, and a match also forces docType and docRootNode.
        /// </summary>
        public const string ROOT_RSV2_2014 = "РСВ2_2014";
        public const string ROOT_RSV2_2015 = "РСВ-2";
        // ROOT_TAG ПАЧКА_РЗВ (расчет вновь введенных взносов ЛЭВС)
        public const string ROOT_RV3_2012 = "РАСЧЕТ_ПО_ВЗНОСАМ_НА_ДОПОЛНИТЕЛЬНОЕ_СОЦИАЛЬНОЕ_ОБЕСПЕЧЕНИЕ";
        /// <summary>
        /// Found anywhere through isNodeExist, this root becomes docRootNode. That switches the
        /// readable period to code-year form and the correction number to НомерУточнения.
        /// </summary>
        public const string ROOT_RV3_2015 = "РВ-3";

        //Хранит все наименования доступные для PFР
        protected static Dictionary<string, string> pfrDocTypes = null;

        // просто хранит год создания пачки. Нужно для индексации
        public int reportCreateYear = 0;

        // общие данные, которые есть у всех парсенных пачек

        public bool IsEDPFR = false;
        /// <summary>
        /// The constructor replaces this empty document before reading anything.
        /// </summary>
        public XmlDocument xml = new XmlDocument();
        /// <summary>
        /// A non-null content array takes precedence, and filename is then used only again for
        /// nothing. When content is null, the file at filename is read, both here and in the ЭДПФР
        /// reload at the end.
        /// </summary>
        public PFRFileParser(string filename, byte[] content = null) {
            //читаем скачанный файл
            if (content == null) {
                // Every XPath below uses unprefixed element names. Such paths only match elements
                // with no namespace, so the results depend on the document this call returns.
                xml = XmlUtil.loadNoNamespace(filename);
            } else {
                xml = XmlUtil.loadNoNamespace(new MemoryStream(content));
            }
            //проверяем тип XML файла; бывает два варианта: ЭДПФР и просто файл
            string tmpDocType = xml.DocumentElement.LocalName;
            // Keeps only the part after a colon. "p:ЭДПФР" gives IndexOf 1 and Substring(2), which
            // is "ЭДПФР". With no colon, IndexOf is -1 and Substring(0) keeps the whole name.
            tmpDocType = tmpDocType.Substring(tmpDocType.IndexOf(":") + 1);
            if (tmpDocType == EDPFR_ROOT_TAG) {
                IsEDPFR = true;
            }

            // общий код для обоих типов файлов
            formatVersion = getTagValue(xml, "ВерсияФормата");
            docType = getTagValue(xml, "ТипДокумента");
            docForm = getTagValue(xml, "ВидФормы");
            // Renaming this type to DOCTYPE_PART_6 makes the preview selection below treat it like
            // an RSV packet and use the whole ПачкаВходящихДокументов node.
            if (docType == DOCTYPE_SVED_STRAH_STAJ) {
                docType = DOCTYPE_PART_6;
            }
            // ChildNodes includes comment nodes, so a leading comment would make docRootNode
            // "#comment" instead of an element name.
            XmlNode xDoc = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов");
            if (xDoc != null && xDoc.ChildNodes.Count > 0) {
                docRootNode = xDoc.ChildNodes[0].Name;
            }
            // определяем тип док-тов в пачке
            if (string.IsNullOrEmpty(docType)) //Вариант справки РСВ-1
            {
                // это пачка РСВ
                if (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_OLD) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV2_OLD) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_2013) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_2014) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_2015) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_2012) != null ||
                    xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV2_2013) != null) {
                    // This only runs when no ТипДокумента tag was found. Any one of the seven
                    // listed roots directly under the packet element is enough.
                    docType = DOCTYPE_PACHKA_RSV;
                }
            }

            // Each fallback below runs only while docType is still empty, so the first one that
            // matches decides the type.
            if (string.IsNullOrEmpty(docType)) {
                if (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + DOCTYPE_SZV_6_4) != null) {
                    docType = DOCTYPE_SZV_6_4;
                }
            }

            // This check ignores docType and overwrites the docRootNode taken from the first child
            // above.
            if (XmlUtil.isNodeExist(xml, ROOT_RV3_2015)) {
                docRootNode = ROOT_RV3_2015;
            }

            if (string.IsNullOrEmpty(docType)) {
                // isRV3Root also accepts ROOT_RV3_2015 anywhere in the document, so a 2015 RV3
                // file gets DOCTYPE_PACHKA_RV3 here when no type was read.
                if (isRV3Root(xml)) {
                    docType = DOCTYPE_PACHKA_RV3;
                }
            }
            // A КОНВЕРТАЦИЯ or empty type is changed only when the conversion element's ВидФормы
            // is exactly СЗВ-К. Otherwise docType stays КОНВЕРТАЦИЯ or empty.
            if (string.IsNullOrEmpty(docType) || docType == "КОНВЕРТАЦИЯ") {
                XmlNode t = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/КОНВЕРТАЦИЯ/ВидФормы");
                if (t != null) {
                    if (t.InnerText == DOCTYPE_SZVK) {
                        docType = DOCTYPE_SZVK;
                    }
                }
            }

            // This uses IsNullOrWhiteSpace, so a type tag holding only spaces also falls into the
            // probe chain. The order matters, because the first element name found wins.
            if (string.IsNullOrWhiteSpace(docType)) {
                if (XmlUtil.isNodeExist(xml, DOCTYPE_EFS1)) {
                    docType = DOCTYPE_EFS1;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_ADV1_EDO)) {
                    docType = DOCTYPE_ADV1_EDO;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_ADV2_EDO)) {
                    docType = DOCTYPE_ADV2_EDO;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_ADV3_EDO)) {
                    docType = DOCTYPE_ADV3_EDO;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_SZV_STAZH)) {
                    docType = DOCTYPE_SZV_STAZH;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_SZV_ISH)) {
                    docType = DOCTYPE_SZV_ISH;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_SZV_TD)) {
                    docType = DOCTYPE_SZV_TD;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_SZV_KORR)) {
                    docType = DOCTYPE_SZV_KORR;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_ODV_1)) {
                    docType = DOCTYPE_ODV_1;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_SZVM)) {
                    docType = DOCTYPE_SZVM;
                } else if (XmlUtil.isNodeExist(xml, DOCTYPE_ZPPV)) {
                    docType = DOCTYPE_ZPPV;
                }
            }

            // These form overrides run whatever docType holds. The two Count == 1 branches also
            // overwrite docType and docRootNode, and a file with two such elements takes neither
            // branch.
            if (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV2_2013) != null) {
                docForm = DOCFORM_RSV_2;
            } else if (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RSV_2014) != null) {
                docForm = DOCFORM_RSV_1;
            } else if (xml.GetElementsByTagName("РСВ2_2014").Count == 1) {
                docType = DOCTYPE_PACHKA_RSV;
                docForm = DOCTYPE_RSV2_2014;
                docRootNode = ROOT_RSV2_2014;
            } else if (xml.GetElementsByTagName("РСВ-2").Count == 1) {
                docType = DOCTYPE_PACHKA_RSV;
                docForm = DOCTYPE_RSV2_2015;
                docRootNode = ROOT_RSV2_2015;
                // Read by absolute path under /ЭДПФР/РСВ-2. The later НомерКорректировки lookup is
                // skipped for this form, so this value stays unless it is blank.
                corrNumber = xml.SelectSingleNode("/ЭДПФР/РСВ-2/НомерУточнения").InnerText;
            }

            // Each of the three inventory checks fills docForm only while it is still empty, so
            // they apply in this order and the first match wins.
            if ((string.IsNullOrEmpty(docForm)) && (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ_ПО_СУММАМ_ВЫПЛАТ_И_ПО_СТРАХОВЫМ_ВЗНОСАМ") != null)) {
                docForm = DOCFORM_SZV_6_4;
            }
            if ((string.IsNullOrEmpty(docForm)) && (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ_ПО_СТРАХОВЫМ_ВЗНОСАМ") != null)) {
                docForm = DOCFORM_ADV_6_2;
            }
            if ((string.IsNullOrEmpty(docForm)) && (xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_ВОЗНАГРАЖДЕНИЙ") != null)) {
                docForm = DOCFORM_SZV_6_3;
            }

            // The full tag name is tried first, and the short КодОтчПериода is the fallback.
            reportingPeriodCode = getTagValue(xml, "КодОтчетногоПериода");
            // для различных типов описей корректируем теги с датами, индексацией и т.д.
            if (string.IsNullOrEmpty(reportingPeriodCode)) {
                reportingPeriodCode = getTagValue(xml, "КодОтчПериода");
            }
            // для 4-3 коды из-за особой структуры разбираются так
            if ((string.IsNullOrEmpty(reportingPeriodCode)) && (XmlUtil.isNodeExist(xml, "ОтчетныйПериод"))) {
                XmlNodeList tmpNl = xml.GetElementsByTagName("ОтчетныйПериод");
                // For SZV-M the month goes into reportingQuarter. With Месяц "03", the SZV-M
                // override below later turns ReadableReportPeriod into "03-" followed by the year.
                if (docType == DOCTYPE_SZVM) {
                    XmlNode x = tmpNl[0];
                    XmlNode xp2 = x.SelectSingleNode("Месяц");
                    if (xp2 != null) { reportingQuarter = xp2.InnerText; }
                    xp2 = x.SelectSingleNode("КалендарныйГод");
                    if (xp2 != null) { reportingYear = xp2.InnerText; }
                } else {
                    XmlNode x = tmpNl[0];
                    XmlNode tmpNode = x.SelectSingleNode("Квартал");
                    if (tmpNode != null) { reportingQuarter = tmpNode.InnerText; }
                    tmpNode = x.SelectSingleNode("Год");
                    if (tmpNode != null) { reportingYear = tmpNode.InnerText; }
                }
            }

            // выбираем Node годный для предпросмотра и парсим его
            if (docType == DOCTYPE_REESTR_DSV) {
                nodeForPreview = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ_РЕЕСТРА");
            } else if (docType == DOCTYPE_PACHKA_RSV || docType == DOCTYPE_PART_6) {
                nodeForPreview = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов");
            } else if (docType == DOCTYPE_OPIS_SVED || docType == DOCTYPE_SVED_VZNOS_STAZ) {
                nodeForPreview = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ_ПО_СТРАХОВЫМ_ВЗНОСАМ");
            } else {
                nodeForPreview = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ");
            }

            // Registration number sources, in priority order: РегНомерПФР anywhere overrides the
            // inventory compiler's number, and РегНомер is used only if both left it blank.
            XmlNode nd = xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/ВХОДЯЩАЯ_ОПИСЬ/СоставительПачки/РегистрационныйНомер");
            if (nd != null) {
                regNumber = nd.InnerText;
            }
            // особый случай для пачек ДСВ - реестр ДСВ и заявления DSV приходят в пачках с одинаковым названием, А рег.номер в Реестре указан в пачке тега РегНомерПФР
            if (xml.GetElementsByTagName("РегНомерПФР") != null && xml.GetElementsByTagName("РегНомерПФР").Count > 0) {
                regNumber = xml.GetElementsByTagName("РегНомерПФР")[0].InnerText;
            }
            if (string.IsNullOrWhiteSpace(regNumber) && XmlUtil.isNodeExist(xml, "РегНомер")) {
                regNumber = xml.GetElementsByTagName("РегНомер")[0].InnerText;
            }

            // парсим теги с датой
            reportingYear = getTagValue(xml, "РасчетныйПериод");
            // Year and readable period branches, in priority order: ОтчетныйГод for SZV-6-3 and
            // SVED_SUMMA, КалендарныйГод with a period code, КалендарныйГод alone, ОтчетныйПериод
            // when РасчетныйПериод is empty, and otherwise РасчетныйПериод as is. For example,
            // ОтчетныйГод "Y" gives "00-Y".
            if (docForm == DOCFORM_SZV_6_3 || docType == DOCTYPE_SVED_SUMMA_VYPLAT_VOZNAG) {
                reportingYear = xml.GetElementsByTagName("ОтчетныйГод")[0].InnerText;
                ReadableReportPeriod = "00-" + reportingYear;
            } else if (XmlUtil.isNodeExist(xml, "КодОтчетногоПериода") && XmlUtil.isNodeExist(xml, "КалендарныйГод")) {
                // почему то период и год в пачке записан в 2 разных тегах
                reportingYear = xml.GetElementsByTagName("КалендарныйГод")[0].InnerText;
                // With КодОтчетногоПериода "3" and КалендарныйГод "Y", the readable period is
                // "3-Y" and reportingQuarter is "3". An empty code leaves just "Y".
                string reportingQrt = xml.GetElementsByTagName("КодОтчетногоПериода")[0].InnerText;
                ReadableReportPeriod = reportingYear;
                if (!string.IsNullOrEmpty(reportingQrt)) {
                    ReadableReportPeriod = reportingQrt + "-" + ReadableReportPeriod;
                }

                reportingQuarter = reportingQrt;
            } else if (XmlUtil.isNodeExist(xml, "КалендарныйГод")) {
                reportingYear = xml.GetElementsByTagName("КалендарныйГод")[0].InnerText;
            } else if (string.IsNullOrEmpty(reportingYear)) {
                // СЗВ-6-2
                XmlNode tmpNode = xml.SelectSingleNode("//ОтчетныйПериод");
                if (tmpNode != null) {
                    try {
                        reportingYear = tmpNode.SelectSingleNode("//Год").InnerText;
                    } catch { }

                    string reportingQrt = "";
                    try {
                        reportingQrt = tmpNode.SelectSingleNode("//Квартал").InnerText;
                    } catch { }

                    reportingQuarter = reportingQrt;
                    ReadableReportPeriod = reportingYear;
                    if (!string.IsNullOrEmpty(reportingQrt)) {
                        ReadableReportPeriod = reportingQrt + "-" + ReadableReportPeriod;
                    }

                }
            } else {
                ReadableReportPeriod = reportingYear;
            }

            // For 2015 RV3 files the period is always the code joined to the year, for example
            // "3-Y", or "-Y" when the code is empty.
            if (docRootNode == ROOT_RV3_2015) {
                ReadableReportPeriod = reportingPeriodCode + "-" + reportingYear;
            }

            // For SZV-M, reportingQuarter holds the month only when it was read in the
            // ОтчетныйПериод block. Otherwise it may hold a period code or "".
            if (docType == DOCTYPE_SZVM) {
                ReadableReportPeriod = reportingQuarter + "-" + reportingYear;
            }

            // This guarantees the year is used whenever no branch produced a readable period.
            if (string.IsNullOrWhiteSpace(ReadableReportPeriod)) {
                ReadableReportPeriod = reportingYear;
            }

            // Any ОтчетныйПериод/Квартал in the document gets the last word on reportingQuarter.
            // This runs after the readable period was already built from earlier values.
            XmlNode tagOtcPeriod = xml.SelectSingleNode("//ОтчетныйПериод/Квартал");
            if (tagOtcPeriod != null) {
                reportingQuarter = tagOtcPeriod.InnerText;
            }

            // The date must match dd.MM.yyyy exactly. Any other layout or an invalid date is
            // caught and leaves reportCreateYear at 0, as does a missing tag.
            string tmp_dt = getTagValue(xml, "ДатаСоставления");
            try {
                IFormatProvider culture = new System.Globalization.CultureInfo("ru-RU", true);
                if (!string.IsNullOrEmpty(tmp_dt)) {
                    reportCreateYear = DateTime.ParseExact(tmp_dt, "dd.MM.yyyy", culture).Year;
                }
            } catch {
                reportCreateYear = 0;
            }
            
            // формат корректировок различается от формы к форме и от схемы к схеме
            if (docForm != DOCTYPE_RSV2_2015) {
                corrNumber = XmlUtil.getNodeInnerText(xml, "НомерКорректировки", "*");
            }
            if (string.IsNullOrWhiteSpace(corrNumber)) {
                corrNumber = XmlUtil.getNodeInnerText(xml, "ТипСведений", "*");
            }
            if (string.IsNullOrWhiteSpace(corrNumber)) {
                corrNumber = XmlUtil.getNodeInnerText(xml, "НомерКорр", "*");
            }
            if (docRootNode == ROOT_RV3_2015) {
                corrNumber = XmlUtil.getNodeInnerText(xml, "НомерУточнения", "*");
            }

            // определяем описание
            if (pfrDocTypes == null)
                pfrDocTypes = SimplePropertiesReader.readProperties(Application.StartupPath + "/ref/PfrDocTypes.txt");

                // Description lookups go through keys in this order: type_form, type_root, type,
                // form. The indexer throws on a missing key and each catch swallows that, so the
                // first hit wins. For example, "ПАЧКА_РСВ" with "РСВ-1" looks up
                // "ПАЧКА_РСВ_РСВ-1". The key always contains "_", so this first lookup is always
                // attempted, even when both parts are empty.
                String ad = docType + "_" + docForm;
                if (!string.IsNullOrEmpty(ad)) {
                    try {
                        Description = pfrDocTypes[ad];
                    } catch {}
                }
                // This needs a non-empty docRootNode, so packets whose ПачкаВходящихДокументов had
                // no children skip straight to the docType key.
                if (string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(docType) && !string.IsNullOrEmpty(docRootNode)) {
                    try {
                        Description = pfrDocTypes[docType + "_" + docRootNode];
                    } catch {}
                }

                if (string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(docType)) {
                    try {
                        Description = pfrDocTypes[docType];
                    } catch {}
                }

                // This is the last dictionary lookup. A still-empty description is left to the
                // generic builders below.
                if (string.IsNullOrEmpty(Description)) {
                    try {
                        Description = pfrDocTypes[docForm];
                    } catch { }
                }

                // For these types the bare docType key replaces any description found above. When
                // that key is missing the text becomes "Файл " plus docType, so these types never
                // reach the generic builders.
                if (docType == DOCTYPE_SZVK || docType == DOCTYPE_SZVM || docType == DOCTYPE_SZV_STAZH || docType == DOCTYPE_SZV_KORR || docType == DOCTYPE_SZV_ISH || docType == DOCTYPE_SZV_TD || docType == DOCTYPE_ODV_1 || docType == DOCTYPE_EFS1 || docType == DOCTYPE_ADV2_EDO) {
                    try {
                        Description = pfrDocTypes[docType];
                    } catch { 
                        // иногда бывают еще шибче
                        Description = "Файл " + docType;
                    }
                }

                // When a description exists and a period is known, " за " and the period are
                // appended, for example "… за 3-Y". With a description but no period, the else
                // branch changes nothing, because each step there needs an empty description.
                if (!string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(ReadableReportPeriod)) {
                    if (!string.IsNullOrEmpty(ReadableReportPeriod)) {
                        Description = Description + " за " + ReadableReportPeriod;
                    }
                } else { // такой вариант возникает, если за пределами pfrDocTypes 
                    if (string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(ReadableReportPeriod)) {
                        // Generic text swaps underscores for spaces and trims. An empty form and
                        // "ПАЧКА_РСВ" with period "Y" give "ПАЧКА РСВ за Y".
                        Description = (docType + " " + docForm).Replace("_", " ").Trim() + " за " + ReadableReportPeriod;
                    }

                    if (string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(reportingYear)) {
                        // This is used when no readable period exists but a year does; the text
                        // ends with " год.".
                        Description = (docType + " " + docForm).Replace("_", " ").Trim() + " за " + reportingYear + " год.";
                    }

                    if (string.IsNullOrEmpty(Description)) {
                        Description = (docType + " " + docForm).Replace("_", " ").Trim();
                    }
                }

            // дополнительная обработка тегов из пачек ЭДПФР
            if (IsEDPFR && string.IsNullOrEmpty(formatVersion)) {
                XmlDocument xddoc = new XmlDocument();
                if (content == null) {
                    xddoc.Load(filename);
                } else {
                    xddoc.Load(new MemoryStream(content));
                }
                parseEDPFR(xddoc);
            }
        }

        /// <summary>
        /// Обрабатывает специфические теги для файла ЭДПФР
        /// </summary>
        /// <param name="xml"></param>
        private void parseEDPFR(XmlDocument xml) {
            // This runs after Description has been built, so a type found here does not change the
            // description. Under an ЭДПФР root the first child's local name is used, so a first
            // child СЗВ-М gives docType "СЗВ-М".
            if (string.IsNullOrEmpty(docType)) {
                docType = xml.DocumentElement.LocalName;
                if (docType == EDPFR_ROOT_TAG) {
                    docType = xml.DocumentElement.ChildNodes[0].LocalName;
                }
            }
            // A root with no namespace gives an empty string here, so formatVersion stays "".
            formatVersion = xml.DocumentElement.NamespaceURI;
        }

        /// <summary>
        /// The first two checks look only directly under the packet element. The 2015 root is
        /// accepted anywhere.
        /// </summary>
        private bool isRV3Root(XmlDocument xml) {
            return xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + DOCTYPE_PACHKA_RV3) != null || xml.SelectSingleNode("/ФайлПФР/ПачкаВходящихДокументов/" + ROOT_RV3_2012) != null || XmlUtil.isNodeExist(xml, ROOT_RV3_2015);
        }
        /// <summary>
        /// Set once in the constructor from the docType-based choice. It can be null.
        /// </summary>
        private XmlNode nodeForPreview = null;
        public XmlNode getNodeForPreview() {
            return nodeForPreview;
        }



        /// <summary>
        /// This holds the first child name of ПачкаВходящихДокументов, or a root forced by the RV3
        /// and RSV-2 checks. It stays "" when neither applies.
        /// </summary>
        public string docRootNode = "";
        //типы пачек
        public string docType = "";
        public string docForm = "";
        //версия
        public string formatVersion = "";
        //отчетный период
        public string reportingQuarter = "";
        /// <summary>
        /// The raw КодОтчетногоПериода or КодОтчПериода value. reportingQuarter can hold a quarter,
        /// a month or this same code, depending on the branch taken.
        /// </summary>
        public string reportingPeriodCode = "";
        //отчетный год
        public string reportingYear = "";
        //регистрационный номер
        public string regNumber = "";

        /// <summary>
        /// Its forms are "quarter-year", "month-year", "code-year", "00-year" or a bare year,
        /// depending on the branch taken in the constructor.
        /// </summary>
        public string ReadableReportPeriod = "";
        // номер корректировки для загружаемых пачек
        public string corrNumber = "";
        //Описание типа пачки документов
        public string Description = "";

        //достает содержимое по тегу из XML
        protected string getTagValue(XmlDocument xml, string tagName) {
            // Returns the inner text of the first element with this name anywhere in the document,
            // or "" when there is none.
            string textBox = "";
            XmlNodeList nl = xml.GetElementsByTagName(tagName);
            if (nl.Count > 0)
                textBox = nl[0].InnerText;
            if (textBox == "")
                return "";
            return textBox;
        }

        /// <summary>
        /// Rules are checked in order, with docType and docForm tests mixed together, so an earlier
        /// docType match wins. For example, type ЗВУК with form СЗВ-6-1 gives пачкаЗВУК. Both
        /// arguments must be non-null, because Equals and StartsWith are called on them.
        /// </summary>
        public static string getAttDocType(string docType, string docForm) {
            if (docType.Equals(DOCTYPE_REESTR_DSV))
                return DOCCODE_REESTR_DSV;
            if (docType.Equals(DOCTYPE_ZAYAV_DSV))
                return DOCCODE_PACHKA_DSV;
            if (docType.Equals(DOCTYPE_PACHKA_RSV))
                return DOCCODE_PACHKA_RSV;
            if (docType.Equals(DOCTYPE_PACHKA_RV3))
                return DOCCODE_PACHKA_RSV; // прикрепляем к пачке РСВ
            if (docType.Equals(DOCTYPE_ZVUK))
                return DOCCODE_PACHKA_ZVUK;
            if (docType.Equals(DOCTYPE_NPF_PEREHOD) || docType.Equals(DOCTYPE_NPF_SMENA) || docType.Equals(DOCTYPE_NPF_UVED) || docType.Equals(DOCTYPE_NPF_VYBOR))
                return DOCCODE_PACHKA_ZPF;
            if (docType.Equals(DOCTYPE_IS_SZV41))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_IS_SZV42))
                return DOCCODE_PACHKA_IS;
            // "СТАРЫЕ_ИС_СЗВ-3" starts with DOCTYPE_OLD_IS_SZV, so it returns DOCCODE_PACHKA_IS
            // like the plain old type.
            if (docType.StartsWith(DOCTYPE_OLD_IS_SZV))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SVED_SUMMA_VYPLAT_VOZNAG))
                return DOCCODE_PACHKA_IS;
            if (docForm.Equals(DOCFORM_SZV_6_1))
                return DOCCODE_PACHKA_IS;
            if (docForm.Equals(DOCFORM_SZV_6_2))
                return DOCCODE_PACHKA_IS;
            if (docForm.Equals(DOCFORM_SZV_6_3))
                return DOCCODE_PACHKA_IS;
            if (docForm.Equals(DOCFORM_SZV_6_4))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZVK))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZV_STAZH))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZVM))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZV_TD))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZV_ISH))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_SZV_KORR))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_ODV_1))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_ADV_1) || docType.Equals(DOCTYPE_ADV_2) || docType.Equals(DOCTYPE_ADV_3))
                return DOCCODE_PACHKA_IS;
            if (docType.Equals(DOCTYPE_ZPPV))
                return DOCCODE_PACHKA_IS;
            // Only SPV-1 is matched by form. SPV-2 documents reach DOCCODE_PACHKA_SVV only through
            // DOCTYPE_PACHKA_SPV2.
            if (docForm.Equals(DOCFORM_SPV_1)) {
                return DOCCODE_PACHKA_SVV;
            }
            if (docType.Equals(DOCTYPE_PACHKA_SPV2)) {
                return DOCCODE_PACHKA_SVV;
            }
            if (docType.Equals(DOCTYPE_VEDOMOST_UPLATY))
                return DOCCODE_PACHKA_ADV;
            if (docType.Equals(DOCTYPE_OLD_SVOD_VEDOMOST))
                return DOCCODE_PACHKA_ADV;
            if (docType.Equals(DOCTYPE_OPIS_SVED))
                return DOCCODE_PACHKA_ADV;
            // Any unmatched type, including "" and the EFS-1 and ADV-n EDO names, comes back
            // unchanged.
            return docType;
        }

        /// <summary>
        /// Caption rules are checked in order, and unknown types come back unchanged. For example,
        /// "СТАРЫЕ_ИС_СЗВ-1" gives "Пачка ИС (СТАРЫЕ_ИС_СЗВ-1)". docType must be non-null.
        /// </summary>
        public static string getPacketDescription(string docType) {
            if (docType.Equals(DOCTYPE_REESTR_DSV))
                return "Реестр ДСВ";
            if (docType.Equals(DOCTYPE_ZAYAV_DSV))
                return "Пачка ДСВ";
            if (docType.Equals(DOCTYPE_PACHKA_RSV) || docType.Equals(DOCTYPE_PACHKA_RV3))
                return "Пачка РСВ";
            if (docType.Equals(DOCTYPE_ZVUK))
                return "Пачка ЗВУК";
            if (docType.Equals(DOCTYPE_ADV_1) || docType.Equals(DOCTYPE_ADV_2) || docType.Equals(DOCTYPE_ADV_3))
                return "Пачка АДВ";
            if (docType.Equals(DOCTYPE_NPF_PEREHOD) || docType.Equals(DOCTYPE_NPF_SMENA) || docType.Equals(DOCTYPE_NPF_UVED) || docType.Equals(DOCTYPE_NPF_VYBOR))
                return "Пачка ЗПФ";
            if (docType.Equals(DOCTYPE_IS_SZV41))
                return "Пачка ИС (" + DOCTYPE_IS_SZV41 + ")";
            if (docType.Equals(DOCTYPE_IS_SZV42))
                return "Пачка ИС (" + DOCTYPE_IS_SZV42 + ")";
            if (docType.StartsWith(DOCTYPE_OLD_IS_SZV))
                return "Пачка ИС (" + docType + ")";
            if (docType.Equals(DOCTYPE_VEDOMOST_UPLATY))
                return "Пачка АДВ (" + DOCTYPE_VEDOMOST_UPLATY + ")";
            if (docType.Equals(DOCTYPE_OLD_SVOD_VEDOMOST))
                return "Пачка АДВ (" + DOCTYPE_OLD_SVOD_VEDOMOST + ")";
            if (docType.Equals(DOCTYPE_OPIS_SVED))
                return "Пачка Опись";
            if (docType.Equals(DOCTYPE_SVED_VZNOS_STAZ))
                return "Пачка СВВ";
            return docType;
        }

        //удаляет namespace из файла; PFR почему то не дает указывать namespace, но пишет в декларации
        public static byte[] removePFRNamespace(byte[] content) {
            // Decodes the bytes as code page 1251, removes the first occurrence of the default
            // namespace attribute, and encodes the text back with the same code page.
            string strOrg = Encoding.GetEncoding(1251).GetString(content);
            string replace = "xmlns=\"http://schema.pfr.ru\"";
            int dirEndIndex = strOrg.IndexOf(replace);
            // Only the first occurrence is removed. An index of 0 or -1 leaves the text as it was,
            // so content without the attribute comes back with the same characters.
            if (dirEndIndex > 0)
                strOrg = strOrg.Remove(dirEndIndex, replace.Length);
            return Encoding.GetEncoding(1251).GetBytes(strOrg);
        }
    }
}
