/*
 * Validates and orders a batch of XML reporting files before import, then enforces completeness
 * rules on the batch. checkImportAvailability checks the year and period of a lone РВ-3 file and
 * asks the user before the base availability check runs. rearrangeDocsInBatch moves the first main
 * calculation file to the front of attnames. checkAttTypes runs the base check, then calls
 * calcDocsNumber to fill the per-form counter fields from parsedPFRFiles and hands off to
 * format-specific checks, which read those counters and the first parsed file. Hard violations
 * throw; soft ones go through warnComplect, which throws only if the user declines the dialog.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.util;
using MelveLin;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
	/*
	 * Плагин для загрузки сведения для СФР (текущая версия).
	 * CST-297 Плагин: Сведения РСВ и ИС
	 */


    /// <summary>
    /// Плагин для импорта документов ПФР.
    /// </summary>
	[CourierDocPlugin]
    public class ImportPfrSvedRSVPlugin : ImportPFRSvedPlugin
    {
		#region count
		//добавлено:
		private int countRSV = 0;
		#endregion /count

		#region очень много статистики для отчета, и типа комплектности
		//для Сведений для ПФР от 2012.
		private int rsv_f6 = 0;
		/// <summary>
		/// Per-form counters that calcDocsNumber only ever increments; every completeness check
		/// below reads them. Because they are fields, their values accumulate over all
		/// calcDocsNumber calls made on this instance.
		/// </summary>
		private int rsv1Old = 0;
		private int rsv1Since2012 = 0;
		private int rsv1Since2013 = 0;
		private int rsv1Since2014 = 0;
		private int rsv2 = 0;
        private int rsv2Since2013 = 0;
		private int rv3 = 0;
		/// <summary>
		/// adv6_2 counts files whose ТипДокумента is the inventory type, whatever their data block
		/// holds. adv6_2_pre2013 counts the subset of those whose reportingYear sorts before
		/// "2013".
		/// </summary>
		private int adv6_2 = 0;
		private int adv6_2_pre2013 = 0;

		/// <summary>
		/// szv1, szv2 and szv4 count files of each СЗВ kind, and the matching _ishod fields count
		/// the subset whose ТипСведений equals ИСХОДНАЯ, ignoring case. szv3 has no such subset.
		/// </summary>
		private int szv1 = 0;
		private int szv1_ishod = 0; //стоп! Исходный документ СЗВ-6-1!
		private int szv2 = 0;
		private int szv2_ishod = 0;
		private int szv3 = 0;

        private int szv4 = 0;
        private int szv4_ishod = 0;
		#endregion /много статистики

		//ну, вы в жизни не догадаетесь
		private System.Globalization.CultureInfo ci_en = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// base.init() runs first, so the version assigned afterwards is the value left in place
        /// even if the base assigns version as well.
        /// </summary>
        protected override void init()
        {
            base.init();

			version = "РСВ";
        }

		/// <summary>
        /// Возвращает тип фильтра разбора файлов.
        /// </summary>
        public override Type getFileParsingFilterType()
        {
            // The filter is created only so its runtime type can be returned, which gives
            // PFRRSVParsingFilter; its constructor still runs on every call.
            PFRParsingFilterPlugin pfr = new PFRRSVParsingFilter();
            return pfr.GetType();
        }
           /// <summary>
        /// У фильтра файлов нацеленного на сведения.
        /// </summary>
        /// <returns></returns>
        public override string getFileDialogFilter()
        {
            // The dialog filter joins two masks with ';'. The first mask embeds getPFRCode(), so a
            // code of 123 yields PFR-*-123-*.xml; the second matches РВ-3 file names.
            return "Файлы СФР|PFR-*-" + this.getPFRCode() + "-*.xml;ПФР_??????_РВ-3_*.xml";
        }

        protected  override void checkImportAvailability() {
			// The year and period check applies only when exactly one file is selected and it
			// contains an РВ-3 node. Batches of two or more files go straight to the base check.
			if (attnames.Length == 1)
			{
				XmlDocument att1RV_check = new XmlDocument();
				att1RV_check.Load(attnames[0]);//xml загружен
				if (XmlUtil.isNodeExist(att1RV_check, "РВ-3"))
				{
					// Both values come from the first matching element and go through int.Parse. A
					// missing element or non-numeric text raises an exception here instead of
					// showing a dialog.
					int mes = int.Parse(att1RV_check.GetElementsByTagName("КодОтчПериода")[0].InnerText);
					int year = int.Parse(att1RV_check.GetElementsByTagName("КалендарныйГод")[0].InnerText);
					// Period rule for 2015: mes 3 in 2015 brings up the dialog, while mes 0 or 9
					// passes silently. Declining the dialog throws ImportCancelException, which
					// stops the import.
					if (year == 2015 && (mes != 9 && mes != 0))
					{
						if (!CourierGUI.Instance.showWarningDlg("Файлы РВ-3:\r\nза 2015 год могут иметь отчетный период только 0 или 9.\r\nПродолжить импорт?"))
						{
							throw new ImportCancelException();
						}
					}
					// This check is independent of the previous one. A 2014 file gets this warning
					// whatever its period, while a 2015 file can get only the period warning.
					if (year < 2015)
					{
						if (!CourierGUI.Instance.showWarningDlg("Год не может быть меньше 2015\r\nПродолжить импорт?"))
						{
							throw new ImportCancelException();
						}
					}
				}

			}
			// The base availability check always runs last, so it only sees batches the user has
			// not cancelled above.
			base.checkImportAvailability();
		}

		//Part of CST-962

		/// <summary>
		/// bXML5-210 Алгоритм: Сведения для ПФР: изменение последовательности обработки при импорте
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public List<string> getAttFilenames(XmlDocument doc)
		{
			// Collects ИмяФайла texts in document order, keeping only those whose direct parent is
			// one of the two batch-summary elements. With no matches the result is an empty list.
			XmlNodeList nodesFileNames = doc.GetElementsByTagName("ИмяФайла");

			if (nodesFileNames == null)
				return new List<string>();

			List<string> fileNames = new List<string>();
     
			foreach (XmlNode file in nodesFileNames)
			{
				if (file.ParentNode.Name.Equals("СведенияОпачкеИсходных") || file.ParentNode.Name.Equals("СведенияОпачкеКорректирующих"))
				{
					fileNames.Add(file.InnerText);
				}
			}
			return fileNames;
		}

		/// <summary>
		/// bXML5-210 Алгоритм: Сведения для ПФР: изменение последовательности обработки при импорте
		/// </summary>
		/// <param name="attnames"></param>
		/// <returns></returns>
		protected override void rearrangeDocsInBatch(ref string[] attnames)
		{
			// Parses each file in turn until the first one whose docType is one of the two
			// calculation types, then stops. Later files are not parsed here.
			List<string> allatts = new List<string>(attnames);
			int index = -1;
			for (int i = 0; i < attnames.Length; i++)
			{
				string att = attnames[i];
				PFRFileParser parser = new PFRFileParser(att);
				if (parser.docType == "ПАЧКА_РСВ" || parser.docType == "РАСЧЕТ_ПО_ВЗНОСАМ_ПО_ДОПОЛНИТЕЛЬНОМУ_ТАРИФУ_ЛЭВС")
				{
					index = i;
					break;
				}
			}
			// The file is moved only when it sits after position 0. The others keep their relative
			// order, so [A, B, R, C] becomes [R, A, B, C]. Index 0 (already first) and -1 (none
			// found) leave attnames untouched.
			if (index > 0)
			{
				string rsv = allatts[index];
				allatts.RemoveAt(index);
				allatts.Insert(0, rsv);
				attnames = allatts.ToArray();
			}
		}

       	/// <summary>
		/// С учетом того, что мы сами построили, что и что мы получаем в итоге, считаем документы по типам.
		/// </summary>
		/// <param name="parsedPFRFiles"></param>
		protected void calcDocsNumber(List<PFRFileParser> parsedPFRFiles) {
			// Each file passes through every test independently, so one file can raise several
			// counters. countRSV grows only for calculation forms (the РСВ-1 variants, РСВ-2, КФХ,
			// РВ-3 kinds and РСВ2_2014). It does not grow for rsv_f6, inventories or СЗВ forms.
			foreach (PFRFileParser parser in parsedPFRFiles)
			{
				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ")) {
					rsv1Old++;
					countRSV++;
				}
				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2012_ГОДА")) {
					rsv1Since2012++;
					countRSV++;
				}
				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2013_ГОДА")) 
				{
					rsv1Since2013++;
					countRSV++;
				}
				// Either of the two marker nodes sends a file to rsv1Since2014. A file holding
				// both markers still counts once, because the test is a single || condition.
				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2014") ||
					XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2015")) 
				{
					rsv1Since2014++;
					countRSV++;
				}
				if (XmlUtil.isNodeExist(parser.xml, "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ")) rsv_f6++;

				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_НЕ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ")) {
					rsv2++;
					countRSV++;
				}
                if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ГЛАВАМИ_КФХ"))
                {
                    rsv2Since2013++;
                    countRSV++;
                }
				// Any of the three nodes marks the file as an rv3 form. This counter later forbids
				// any other file in the same batch.
				if ((XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_ВЗНОСАМ_НА_ДОПОЛНИТЕЛЬНОЕ_СОЦИАЛЬНОЕ_ОБЕСПЕЧЕНИЕ") || XmlUtil.isNodeExist(parser.xml, "РВ-3"))
                    || XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_ВЗНОСАМ_ПО_ДОПОЛНИТЕЛЬНОМУ_ТАРИФУ_ЛЭВС")) {
					rv3++;
					countRSV++;
				}
                // РСВ2_2014 raises only countRSV, with no counter of its own. Such a file
                // therefore triggers none of the format-specific checks in checkAttTypes, only the
                // single-calculation-form limit.
                if (XmlUtil.isNodeExist(parser.xml, "РСВ2_2014"))
                {                   
                    countRSV++;
                }
				if (XmlUtil.getNodeInnerText(parser.xml, "ТипДокумента", "*") == "ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ") {
					adv6_2++; //Attention: ключ на то, что это ОПИСЬ (советуется не в data блоке смотреть)))
					// reportingYear is compared as a string with CompareTo. For four-digit years
					// this matches numeric order, so "2012" counts as pre-2013 and "2013" does
					// not.
					if (parser.reportingYear.CompareTo("2013") < 0) adv6_2_pre2013++;
				}
				// An СЗВ-6-1 or СЗВ-6-2 file is recognised by two header values together: the
				// document type and ВидФормы. Either one alone is not enough.
				if ((XmlUtil.getNodeInnerText(parser.xml, "ТипДокумента", "*") == "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ") && (XmlUtil.getNodeInnerText(parser.xml, "ВидФормы", "*") == "СЗВ-6-1"))
				{
					szv1++;
					if (XmlUtil.getNodeInnerText(parser.xml, "ТипСведений", "*").Equals("ИСХОДНАЯ", StringComparison.OrdinalIgnoreCase)) szv1_ishod++;
				}
				if ((XmlUtil.getNodeInnerText(parser.xml, "ТипДокумента", "*") == "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ") && (XmlUtil.getNodeInnerText(parser.xml, "ВидФормы", "*") == "СЗВ-6-2"))
				{
					szv2++;
					if (XmlUtil.getNodeInnerText(parser.xml, "ТипСведений", "*").Equals("ИСХОДНАЯ", StringComparison.OrdinalIgnoreCase)) szv2_ishod++;
				}
				if (XmlUtil.getNodeInnerText(parser.xml, "ТипДокумента", "*") == "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_ВОЗНАГРАЖДЕНИЙ") szv3++;


				// szv4 is detected by the presence of a node name, unlike szv1 to szv3, which are
				// detected by header text values.
				if (XmlUtil.isNodeExist(parser.xml, "СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ")) { 
					szv4++; 
					if (XmlUtil.getNodeInnerText(parser.xml, "ТипСведений", "*").Equals("ИСХОДНАЯ", StringComparison.OrdinalIgnoreCase)) szv4_ishod++;
				}

			}
		}


		/// <summary>
		/// На основе набранной до этого статистики, проверяет комплектность набора файлов.
		/// </summary>
		/// <param name="types"></param>
		/// <param name="first"></param>
		protected override void checkAttTypes(Dictionary<string, int> types, string first)
		{
			//добавлено.
			base.checkAttTypes(types, first);
			
			#region Новые Новые Проверки на Комплектность, заключительные, грустные данные
			// Counters must be filled before any rule below reads them. That is why this call
			// comes after the base check and before every completeness branch.
			calcDocsNumber(parsedPFRFiles);
			

            // When the batch has no calculation form, it must contain exactly one inventory and at
            // least one СЗВ form. For example, adv6_2 = 2 throws, and adv6_2 = 1 with all СЗВ
            // counters at 0 also throws.
            if (countRSV == 0) {
                if ((adv6_2 != 1) || ((szv1 + szv2 + szv3 + szv4) == 0)) throw new RegularExceptionWithMessage("Нарушение комплектности (при отсутствии формы РСВ обязаны иметься ровно одна АДВ-6-2 и корректирующие/отменяющие формы СЗВ)", "WARN");

				//Если файл один и он сведения ФЛ, то выдать ошибку, если он не корректирующий: Если файл 1 и он исходный сведения, то сказать что нужно добавить РСВ.
				bool f = false;
				// Inventories are skipped. Any other file typed ИСХОДНАЯ aborts the import at
				// once. Corrective or cancelling files show the warning only once, because the
				// flag f is set after the first one. Other type values pass without action.
				foreach(PFRFileParser parser in parsedPFRFiles)
				{
					if (XmlUtil.getNodeInnerText(parser.xml, "ТипДокумента", "*") == "ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ")
					{}
					else {
						string type = XmlUtil.getNodeInnerText(parser.xml, "ТипСведений", "*");
						if (type == "ИСХОДНАЯ")
						{
							//cst-1260 - не только смертоносная версия =>
                            throw new RegularExceptionWithMessage("Для импорта выбраны индивидуальные сведения, данные формы необходимо импортировать вместе с расчетом страховых взносов!", "WARN");
							//<=
						}
						else if (type == "КОРРЕКТИРУЮЩАЯ" || type == "ОТМЕНЯЮЩАЯ")
						{
							if(!f)warnComplect("Для импорта выбраны корректирующие/отменяющие индивидуальные сведения.\r\nВы уверены, что необходимо отправить данные документы без расчета страховых взносов?");
							f = true;
						}
					}

				}

			}
			#endregion

			#region Проверка комплектности формата РСВ
			// The first parsed file is taken as the calculation document for every check below,
			// matching the front position rearrangeDocsInBatch gives it in attnames. An empty list
			// would make this index throw.
			PFRFileParser parserRSV = parsedPFRFiles[0];
			// CalendarYear stays 0 when the batch has no calculation form. korr is read in every
			// case, using the default "*" when the node is missing.
			int CalendarYear = 0;
			string korr = XmlUtil.getNodeInnerText(parserRSV.xml, "НомерКорректировки", "*");
			if (countRSV > 0) {
				CalendarYear = XmlUtil.getNodeInnerInt(parserRSV.xml, "КалендарныйГод", 0);
				RennefenLogger.info("КалендарныйГод=" + CalendarYear);
				RennefenLogger.info("НомерКорректировки=" + korr);
			}

			//+CST-1152
			if (first == "пачкаРСВ" || first == "пачкаИС")
			{
				if (countRSV > 1) {
					throw new Exception("Нарушена комплектность сведений!\r\nВ пакете может быть только одна пачка  с формой РСВ!\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если вы не уверены в правильности подготовленного комплекта файлов).");
				}

				// Several counters can be non-zero at once, so more than one check may run. They
				// run in the order old, 2012, 2013, 2014, РСВ-2, and the first one that throws
				// ends the import.
				if (rsv1Old >= 1) {
					checkRSVOld(parserRSV, CalendarYear, korr);
				}
				if (rsv1Since2012 > 0)
				{
					checkRSV2012(parserRSV, korr);
				}
				if (rsv1Since2013 > 0) {
					checkRSV2013(parserRSV, CalendarYear, korr);
				}
                //CST-1674
                if(rsv1Since2014 > 0)
                {
                    checkRSV2014(parserRSV, CalendarYear, korr);
                }
				if (rsv2 >= 1) {
					checkRSV2(parserRSV, CalendarYear, korr);
				}
				// An РВ-3 kind form must travel alone. With rv3 = 1 and two parsed files, this
				// throws even though the second file may be valid.
				if (rv3 >= 1 && parsedPFRFiles.Count > 1) {
					throw new Exception("Не прошла проверка на комплектность сведений!\r\nВ наборе может быть только 1 форма РВ-3.\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов).");
				}
			}
			#endregion
		}

		#region Для РСВ-2
		/// <summary>
		/// Years before 2010 are rejected outright. A lone file with a non-zero correction number
		/// gets a warning. A lone file whose korr parses to 0 is refused, because it needs
		/// individual records with it. In a larger batch, only non-zero corrections warn.
		/// </summary>
		private void checkRSV2(PFRFileParser rsvParsedFile, int CalendarYear, string korr)
		{
			string err = "Невозможно импортировать форму РСВ-2 за отчетный период " + rsvParsedFile.ReadableReportPeriod + "!";

            if (CalendarYear < 2010) throw new Exception(err);
			if (parsedPFRFiles.Count == 1) {
				// isKorrNumIs0 returns false for unparseable text, so a missing or non-numeric
				// korr is handled as a correction here. It gets the warning rather than the error.
				if (!isKorrNumIs0(korr))
				{
					warnComplect(substInfo(rsvParsedFile, "Внимание!\r\nДля импорта выбран корректирующий документ с формой " + rsvParsedFile.docForm + " за отчетный период " + rsvParsedFile.ReadableReportPeriod + ".\r\nВы уверены, что необходимо отправить выбранный документ, без индивидуальных сведений?"));
				}
				else {
					throw new Exception(substInfo(rsvParsedFile, "Ошибка!\r\nИмпорт невозможен!\r\nДля импорта выбран документ с исходной формой " + rsvParsedFile.docForm + " за отчетный период " + rsvParsedFile.ReadableReportPeriod + ".\r\nДанную форму необходимо импортировать вместе с индивидуальными сведениями!"));
				}
			}
			else
			{
				if (!isKorrNumIs0(korr))
					warnComplect(substInfo(rsvParsedFile, "Для импорта выбран корректирующий документ {тип формы} вместе с индивидуальными сведениями.\r\nВы уверены, что необходимо отправить все выбранные документы?"));
			}
		}
		#endregion

		#region Для РСВ-1 2013
		/// <summary>
		/// The form is accepted only for CalendarYear exactly 2013. Later years fail the first test
		/// and earlier years fail the second, each with its own message.
		/// </summary>
		private void checkRSV2013(PFRFileParser rsvParsedFile, int CalendarYear, string korr)
		{

			//здесь начинается психоделика!
			if (CalendarYear > 2013) throw new RegularExceptionWithMessage("Ошибка!\r\nДля импорта выбран документ по форме РСВ-1 2013 года!\r\nСогласно Постановлению Правления ПФР от 16.01.2014 № 2п \"Об утверждении формы расчета по начисленным и уплаченным страховым взносам на обязательное пенсионное страхование в Пенсионный фонд РФ и на обязательное медицинское\r\nстрахование в Федеральный фонд обязательного медицинского страхования плательщиками страховых взносов, производящими выплаты и иные вознаграждения физическим лицам, и Порядка ее заполнения\", начиная с 1 квартала 2014 года используется новая форма документа РСВ-1.", "WARN");
			if (CalendarYear < 2013) throw new RegularExceptionWithMessage("Ошибка! Для отчетных периодов, отличных от 2013 года, Вы должны использовать соответствующие, более старые, форматы.", "WARN");



			//А вообще...
			bool atleast1adv6_2_pre2013 = adv6_2_pre2013 == 1;
			bool more1adv6_2 = adv6_2 > 1; // два или больше АДВ-6-2.
			bool have_6_4_not_6_2 = szv4 >= 1 && adv6_2 == 0; //сведения 6-4 без АДВ-6-2
			bool have_6_2not_6_4not_6_2 = szv2 >= 1 && (szv4 == 0 && adv6_2 == 0); //сведения  6-2 без сведений 6-4 и АДВ-6-2
			bool have_6_1not_6_4not_6_2 = szv1 >= 1 && (szv4 == 0 && adv6_2 == 0); //сведения  6-1 без сведений 6-4 и АДВ-6-2
			// The whole condition reduces to: any of the five flags set, or szv1_ishod > 0, or
			// szv2_ishod > 0. For example, adv6_2 = 1, szv4 = 2 and no original СЗВ-6-1 or 6-2
			// files passes.
			if (
				!(!(atleast1adv6_2_pre2013 || more1adv6_2 || have_6_4_not_6_2 || have_6_2not_6_4not_6_2 || have_6_1not_6_4not_6_2) && (szv1_ishod <= 0)) || (szv2_ishod > 0)
				)
			{

				// Several causes can hold at once, and the last true assignment wins. With
				// more1adv6_2 and szv2_ishod > 0 both true, the message names the original
				// СЗВ-6-2.
				string srootcode = "";
				if (atleast1adv6_2_pre2013) srootcode = "В комплекте ровно одна форма «АДВ-6-2» за отчетный год < 2013";
				if (more1adv6_2) srootcode = "В комплекте несколько форм «АДВ-6-2»";
				if (have_6_4_not_6_2) srootcode = "В комплекте присутствует хотя бы одна форма «СЗВ-6-4», и отсутствует форма «АДВ-6-2»";
				if (have_6_2not_6_4not_6_2) srootcode = "В комплекте присутствует хотя бы одна форма СЗВ-6-2 и отсутствуют формы СЗВ-6-4 и АДВ-6-2";
				if (have_6_1not_6_4not_6_2) srootcode = "В комплекте присутствует хотя бы одна форма СЗВ-6-1 и отсутствуют формы СЗВ-6-4 и АДВ-6-2";
				if (szv1_ishod > 0) srootcode = "В комплекте присутствует форма СЗВ-6-1 типа «Исходная»";
				if (szv2_ishod > 0) srootcode = "В комплекте присутствует форма СЗВ-6-2 типа «Исходная»";
				throw new RegularExceptionWithMessage("Нарушена комплектность сведений! " +
							"\r\nВ набор документов должны входить «Расчет по начисленным и уплаченным страховым взносам» (РСВ-1) за 2013 год, а также сведения индивидуального (персонифицированного) учета  по формам СЗВ-6-4 и АДВ-6-2!" +
							"\r\nПри необходимости корректировки сведений за предыдущие отчетные периоды, в ходе очередной отчетной кампании одновременно с текущей отчетностью  предоставляются пачки корректирующих сведений по формам СЗВ-6-1 и/или СЗВ-6-2." +
							"\r\n("+srootcode+")",
								"WARN"); // выходим.
			}

			//а дальше безумный мем!
			if (parsedPFRFiles.Count == 1) { // кроме СЗВ-6-1, СЗВ-6-2, СЗВ-6-4 и АДВ-6-2  ничего не должно быть в наборе!
				// For a lone original 2013 calculation, scans every row whose КодСтроки is 114.
				// Any of the five listed sibling values that isZero rejects makes the import fail;
				// "0.00" counts as zero, while "15.5" does not.
				if (isKorrNumIs0(korr))
				{// is 000, иначе проверку делить нет смысла- в корректировках все может быть и 0
					//если, хотя бы один 114 столбец не пустой. иначе гуд.
					bool fis0114 = true;
					XmlNodeList codes = rsvParsedFile.xml.GetElementsByTagName("КодСтроки");
					foreach (XmlNode code in codes)
					{
						//проверяем код строки
						if (code.InnerText == "114")
						{
							//проверим, присутствует ли ненулевое значение среди 114-х элементов.
							foreach (XmlNode ch in code.ParentNode.ChildNodes)
							{
								string n = ch.Name;
								//т.е. за 3 последних месяца суммы взносов не нулевые.
								if ((n == "ОПСстраховаяЧасть" || n == "ОПСнакопительнаяЧасть" || n == "СтраховыеВзносыОМС" ||
										n == "ОПСстраховаяЧастьПоДопТар1" || n == "ОПСстраховаяЧастьПоДопТар2") && !isZero(ch.InnerText))
								{
									fis0114 = false;
									// This break leaves only the loop over child nodes. The outer
									// loop keeps scanning, but fis0114 cannot become true again,
									// so the result is unchanged.
									break;
								}
							} //конец цикла по чайлдам
						}
					}
					if (!fis0114) //выходим.
					{
                        throw new RegularExceptionWithMessage("Нарушена комплектность сведений! " +
							"\r\nВместе с исходной формой расчета по начисленным и уплаченным страховым взносам (РСВ-1) за отчетный период с ненулевыми суммами начисленных страховых взносов за последние три месяца отчетного периода, представляются сведения индивидуального (персонифицированного) учета  по формам СЗВ-6-4 и АДВ-6-2 по типу «исходные» с ненулевыми суммами выплат и иных вознаграждений, начисляемых плательщиками страховых взносов в пользу физического лица,  начисленных и (или) уплаченных страховых взносов!", "WARN");
					}
				}
			}
		}
		#endregion

		#region Для устаревшего РСВ-1
		/// <summary>
		/// Old-format calculations are refused for CalendarYear 2012 or later. For earlier years,
		/// the remaining rules check how inventories and СЗВ forms are combined in the batch.
		/// </summary>
		private void checkRSVOld(PFRFileParser rsvParsedFile, int CalendarYear, string korr) {
			//1 - чекаем старый РСВ-1
			//2 - смотрим на наборы документов
			//3 - если файл один и он корректирующий и 001, то делаем fix
			//4 - files count.
			//здесь начинается психоделика!
			if (CalendarYear >=2012) throw new RegularExceptionWithMessage(substInfo(rsvParsedFile, "Для импорта выбран документ по старой форме РСВ-1 за период {период}!\r\nСогласно Приказу Минздравсоцразвития России от 15 марта 2012 года №232н \r\n«Об утверждении формы расчета по начисленным и уплаченным страховым взносам на обязательное пенсионное страхование в Пенсионный фонд Российской Федерации, страховым взносам на обязательное медицинское страхование в Федеральный фонд обязательного медицинского страхования плательщиков страховых взносов, производящими выплаты и иные вознаграждения физическим лицам, и порядка ее заполнения», начиная с 1 квартала 2012 года используется новая форма документа РСВ-1."), "WARN"); //выходим, потому что старый документ с 2012 года не нужен!
			//а вообще...
			string err = "";
			// err holds the detail shown at the end of the message below. When several conditions
			// hold, the last true assignment decides the text.
			if (adv6_2 > 1) err = "(более одной АДВ-6-2)";
			if (adv6_2 == 1 && (szv1 == 0 && szv2 == 0)) err = "(нет СЗВ-6-1 и/или 6-2 при наличии АДВ-6-2)";
			if (adv6_2 == 0 && (szv1 + szv2 > 0)) err = "(нет АДВ-6-2 при наличии СЗВ-6-1 или СЗВ-6-2)";
			
			#region новый код в соответствии с CST-1207
			// The batch throws only when it has some inventory or СЗВ-6-1/6-2 but no СЗВ-6-3/6-4,
			// and their counts are also inconsistent. adv6_2 = 1 with szv1 = szv2 = szv3 = szv4 =
			// 0 throws, but the same set with szv3 = 1 passes.
			if ((((adv6_2 + szv1 + szv2) > 0) && ((szv3 + szv4) == 0))
				&&
				(
					(adv6_2 > 1)
					||
					(adv6_2 == 1 && (szv1 == 0 && szv2 == 0))
					||
					(adv6_2 == 0 && (szv1 + szv2 > 0))
				)
				) { 	 // иначе выходим.
				 throw new RegularExceptionWithMessage(
						"Не прошла проверка на комплектность сведений!" +
						"\r\nВ набор документов должны входить формы " +
						"РСВ-1/РСВ-2 и АДВ-6-2 и хотя бы одна из форм " +
						"СЗВ-6-1/СЗВ-6-2" +
						"\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов)." +
						"\r\n"+err, 
						"WARN"); // выходим.
			}
			#endregion

			//а дальше безумный мем!
			if ((adv6_2 >= 1) && (!(szv1 < 1 && szv2 < 1 && szv3 < 1) || !(szv4 < 1))) {
				makeMostMadnessCheck(parsedPFRFiles);
			}
			if (parsedPFRFiles.Count == 1) { // кроме СЗВ-6-1, СЗВ-6-2, СЗВ-6-4 и АДВ-6-2  или 6-3 ничего не должно быть в наборе!
				int reperv = 0;
				try {
					// The period code must be numeric. A parse failure is rethrown with the raw
					// value in the message and the original exception as its cause.
					reperv = Convert.ToInt32(rsvParsedFile.reportingPeriodCode);
				}
				catch (Exception e) {
					throw new Exception("Ошибка разбора реквизитов периода отчетности [" + rsvParsedFile.reportingPeriodCode + "] (обычно причина ошибки - нечисловое значение)", e);
				}
				// A lone 2010 file for period 3 or 9 returns immediately, skipping both the
				// correction warning and the row scan.
				if ((reperv == 3 && CalendarYear == 2010) || (reperv == 9 && CalendarYear == 2010)) {//подходящий случай - ошибки нет. Импортим далее.
                    return;
				}
				if (!isKorrNumIs0(korr))
				{
					warnComplect(substInfo(rsvParsedFile, "Для импорта выбран корректирующий (" + korr + ") документ с формой {тип формы}.\r\nВы уверены, что необходимо отправить выбранный документ, без индивидуальных сведений?"));
				}
				else {
					//если, хотя бы один 114 столбец не пустой. иначе гуд.
					bool fis0114 = check110_114(rsvParsedFile);
					if (!fis0114) //выходим.
					{
						throw new RegularExceptionWithMessage("Не прошла проверка на комплектность сведений! " +
						"В набор должны входить формы РСВ-1, АДВ-6-2, СЗВ6-3 и хотя бы одна из форм СЗВ-6-1/СЗВ-6-2. " +
						"\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов).", "WARN");
					}
				}
			}
		}
		#endregion

		#region Для РСВ-1 2012
		/// <summary>
		/// Every file carrying the 2012 marker must have КалендарныйГод text exactly "2012". A
		/// missing year yields "*" and fails. So does text that differs only in form, such as "2012
		/// ".
		/// </summary>
		private void checkRSV2012(PFRFileParser rsvParsedFile, string korr) {
			foreach (PFRFileParser current in parsedPFRFiles)
			{
				if (XmlUtil.isNodeExist(current.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2012_ГОДА"))
				{
					if (XmlUtil.getNodeInnerText(current.xml, "КалендарныйГод", "*") != "2012")
					throw new RegularExceptionWithMessage("Для импорта выбран документ по форме РСВ-1 2012 года!\r\nСогласно Приказу Минтруда России от 26 ноября 2012г. «Об утверждении формы расчета по начисленным и уплаченным страховым взносам на обязательное пенсионное страхование в Пенсионный фонд Российской Федерации и на обязательное медицинское страхование в Федеральный фонд обязательного медицинского страхования плательщиками страховых взносов, производящими выплаты и иные вознаграждения физическим лицам, и Порядка ее заполнения», начиная с 1 квартала 2013 года используется новая форма документа РСВ-1", "WARN");
				}
			}
			// The row scan runs only for a lone file that is the single 2012 calculation and has a
			// correction number of zero. Non-zero corrections only warn.
			if (parsedPFRFiles.Count == 1) { // кроме СЗВ-6-1, СЗВ-6-2, СЗВ-6-4 и АДВ-6-2  ничего не должно быть в наборе!
				if (rsv1Since2012 == 1) {
					if (!isKorrNumIs0(korr))
					{
						warnComplect(substInfo(rsvParsedFile, "Для импорта выбран корректирующий документ (" + korr + ") с формой {тип формы}.\r\nВы уверены, что необходимо отправить выбранный документ, без индивидуальных сведений?"));
					}
					else {
						//если, хотя бы один 114 столбец не пустой. иначе гуд.
						bool fis0114 = true;
						XmlNodeList codes = rsvParsedFile.xml.GetElementsByTagName("КодСтроки");
						foreach (XmlNode code in codes)
						{
							//проверяем код строки
							if (code.InnerText == "114" || code.InnerText == "110")
							{
								foreach (XmlNode ch in code.ParentNode.ChildNodes)
								{
									string n = ch.Name;
									//т.е. за 3 последних месяца суммы взносов не нулевые.
									if ((n == "ОПСстраховаяЧасть" || n == "ОПСнакопительнаяЧасть" || n == "СтраховыеВзносыОМС") && !isZero(ch.InnerText))
									{
										fis0114 = false;
										break;
									}
								} //конец цикла по чайлдам
							}
							if (!fis0114) //выходим.
							{
								throw new Exception("Не прошла проверка на комплектность сведений! " +
						"В набор должны входить формы РСВ-1, АДВ-6-2, СЗВ6-3 и хотя бы одна из форм СЗВ-6-1/СЗВ-6-2. " +
						"\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов).");
							}
						}
					}
				}
			}
			//а дальше безумный мем! 2012 для любой корректировки.
			if ((adv6_2 >= 1) && (szv1 + szv2 + szv3 == 0)) {
				throw new Exception("Не прошла проверка на комплектность сведений! " +
						"В набор должны входить формы РСВ-1, АДВ-6-2, СЗВ6-3 и хотя бы одна из форм СЗВ-6-1/СЗВ-6-2. " +
						"\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов).");
			}
			if ((szv1 + szv2 + szv3 >= 1) && adv6_2 == 0) { // иначе выходим.
				throw new RegularExceptionWithMessage(
						"Не прошла проверка на комплектность сведений! " +
						"В набор должны входить формы РСВ-1, АДВ-6-2, СЗВ6-3 и хотя бы одна из форм СЗВ-6-1/СЗВ-6-2. " +
						"\r\nВнимание! Для импорта выбранного комплекта сведений установите флаг \"Отключить проверки на комплектность\" в окне импорта документов (не рекомендуется, если Вы не уверены в правильности подготовленного комплекта файлов).", "WARN");
			}
		}
		#endregion

        #region Для РСВ-1 CST-1674
        /// <summary>
        /// Checks run in this order: lone-file contents, then inventory absence, then year. A lone
        /// file that has no rsv_f6 record and fails the row test is reported before a wrong year
        /// is.
        /// </summary>
        private void checkRSV2014(PFRFileParser rsvParsedFile, int CalendarYear, string korr)
        {
			if (parsedPFRFiles.Count == 1) {
				// The correction number is matched as the literal text "000" or "0", so "00" skips
				// this rule here even though isKorrNumIs0 would accept it.
				if (korr == "000" || korr == "0") {
					if (check114HasNonZeroValue(rsvParsedFile)) {
						if (rsv_f6 == 0) throw new RegularExceptionWithMessage("Ошибка! Нарушена комплектность сведений! " +
							"\r\nВместе с исходной формой расчета по начисленным и уплаченным страховым взносам (РСВ-1) за отчетный период с ненулевыми суммами начисленных страховых взносов за последние три месяца отчетного периода, представляются «Сведения о сумме выплат и иных вознаграждений и страховом стаже застрахованного лица» по форме Документы раздела 6 РСВ-1.", "WARN");
					}
				}
			}
            if (adv6_2 > 0) throw new RegularExceptionWithMessage("Ошибка! С формой РСВ-1 с 2014 года форма АДВ-6-2 прикладываться не должна.", "WARN");
            if (CalendarYear < 2014) throw new RegularExceptionWithMessage("Год отчетности РСВ-1 с 2014 года не может быть меньше 2014 (найден " + CalendarYear + ")!", "WARN");
            
            
        }
		#endregion

		#region проверка : одно и то же может быть в разных формах, где-то это важно. А где??
		/// <summary>
		/// Returns true when no watched value in any row 110 or 114 is non-zero, and stops scanning
		/// at the first non-zero value. It uses the wider name list from
		/// isAtributeNeedsToCheckForZero.
		/// </summary>
		private bool check110_114(PFRFileParser rsvParsedFile) {
			bool fis0114 = true;
			XmlNodeList codes = rsvParsedFile.xml.GetElementsByTagName("КодСтроки");
			foreach (XmlNode code in codes)
			{
				//проверяем код строки
				if (code.InnerText == "114" || code.InnerText == "110")
				{
					foreach (XmlNode ch in code.ParentNode.ChildNodes)
					{
						string n = ch.Name;
						//т.е. за 3 последних месяца суммы взносов не нулевые.
                        if (isAtributeNeedsToCheckForZero(n) && !isZero(ch.InnerText))
						{
							fis0114 = false;
							break;
						}
					} //конец цикла по чайлдам
				}
				if (!fis0114) //выходим.
				{
					break;
				}
			} //конец цикла по кодам строк
			return fis0114;
		}
		//Эти тэги играют ключевую роль в проверках.
        private bool isAtributeNeedsToCheckForZero(string s) {
            // The nine element names are matched exactly and are case-sensitive. Any other child
            // of a row is ignored by the zero scans.
            return 
                    (s == "СтраховыеВзносыОМС") ||
                    (s == "ОПСстраховаяЧасть") ||
                    (s == "ОПСнакопительнаяЧасть") ||
                    (s == "СтраховыеВзносыФФОМС") ||
                    (s == "СтраховыеВзносыТФОМС") ||
                    (s == "СтраховыеВзносыОПС") ||
                    (s == "ПоследниеТриМесяцаИтого2014") ||
                    (s == "ВзносыПоДопТарифу1") ||
                    (s == "ВзносыПоДопТарифу2_18");
            }
		/// <summary>
		/// This has the opposite sense to check110_114. It returns true as soon as a watched value
		/// in a row 114 is non-zero, and row 110 is not looked at.
		/// </summary>
		private bool check114HasNonZeroValue(PFRFileParser rsvParsedFile) {
			bool r = false;
			XmlNodeList codes = rsvParsedFile.xml.GetElementsByTagName("КодСтроки");
			foreach (XmlNode code in codes)
			{
				//проверяем код строки
				if (code.InnerText == "114")
				{
					foreach (XmlNode ch in code.ParentNode.ChildNodes)
					{
						string n = ch.Name;
						if (n == "КодСтроки")
						{}
						else
						//т.е. за 3 последних месяца суммы взносов не нулевые.
						if (isAtributeNeedsToCheckForZero(n) && !isZero(ch.InnerText))
						{
							r = true;
							break; //1
						}
					} //конец цикла по чайлдам
				}
				if (r)
				{
					break; //2
				}
			} //конец цикла по кодам строк
			return r;
		}
		#endregion

		#region Корректировочный номер - нуль?!
		/// <summary>
		/// True only when the text parses as an integer equal to 0, so "000", "0" and "+0" all
		/// qualify. Null, empty, "001" and non-numeric text make int.Parse fail, which leaves v at
		/// -1 and returns false.
		/// </summary>
		protected bool isKorrNumIs0(string korr) {
			int v = -1;
			try {
				v = int.Parse(korr);
			}
			catch {	}
			return v == 0;
		}
		#endregion

		#region некоторые функции. и помощь при проверках, этот раздел все равно не будет удален.
		/// <summary>
		/// Null or empty text counts as zero. Text is parsed with the en-US culture stored in
		/// ci_en, so "." is the decimal separator. Values below 1e-7 count as zero, so "0.00000005"
		/// is zero, while text that cannot be parsed, such as "abc", is not.
		/// </summary>
		private bool isZero(string s) {
			if (string.IsNullOrEmpty(s)) return true;
			else {
				try {
					double v = double.Parse(s, ci_en);
					return v < 1e-7; //0.0000001
				}
				catch { 
					return false; //ну другое, это не ноль
				}
			}
		}
		/// <summary>
		///таблица истинности, проверька на вхождение одного документа в друго, проверка наличия нужных документов.
		///на случай, если проверки на комплектность состоит только из одного документа. (т.е. считать давно нужно было)
		/// </summary>
		/// <param name="parsedPFRFiles">лист документов</param>
		/// <returns>если на комплектность файлов соблюдена, то true, иначе false</returns>
		private bool chekAtt1(List<PFRFileParser> parsedPFRFiles)
		{
			// Returns true only when rsv1Old is 1, adv6_2 is at least 1 and both szv1 and szv2 are
			// non-zero. For example, counts of 1, 1, 1 and 2 return true, while adv6_2 = 0 with
			// szv1 = 1 returns false.
			bool r = false;
			if (rsv1Old == 1 && ((adv6_2 == 1 || (szv1 == 1 || szv2 == 1))))
			{
				if ((adv6_2 > 1 || adv6_2 == 1) && (szv1 == 0 || szv2 == 0))
					return r = false;
				if (adv6_2 == 0 && (szv1 == 1 || szv2 == 1))
					return r = false;
                r = true;
			}
            else return r = false;
			return r;
		}
		/// <summary>
		/// Cчечет и выкидывает исключения при проверки ошибок - случай невместимости РСВ-1 в документы
		/// </summary>
		/// <param name="parsedPFRFiles">лист документов</param>
		private void makeMostMadnessCheck(List<PFRFileParser> parsedPFRFiles)
		{
			// Looks only at old-format calculation files. For each one, it checks whether its
			// period and its zero or non-zero row totals can legitimately travel with individual
			// records in this batch.
			foreach (PFRFileParser parser in parsedPFRFiles)
			{ //если это РСВ-1:
				if (XmlUtil.isNodeExist(parser.xml, "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ"))
				{
					int reperv = 0;
					int coryear = 0;
					try
					{
						reperv = Convert.ToInt32(parser.reportingPeriodCode);
						coryear = Convert.ToInt32(XmlUtil.getNodeInnerText(parser.xml, "КалендарныйГод", "*"));
					}
					catch (Exception e) {
						throw new Exception("Ошибка разбора реквизитов периода отчетности (проверьте корректность реквизитов периода и года)", e);
					}
					// здесь случай, что РСВ1 и Ишки в одном наборе априори ошибка null.
					if ((reperv == 3 && coryear == 2010) || (reperv == 9 && coryear == 2010)) throw new RegularExceptionWithMessage(substInfo(parser, "Ошибка! Невозможно импортировать форму РСВ-1 за отчетный период {период} вместе с индивидуальными сведениями!"), "WARN");
					bool fis0114 = check110_114(parser);
					// When rows 110 and 114 are all zero and the report is for 2011 period 12, an
					// СЗВ-6-3 brings up a warning. Otherwise, every СЗВ-6-2 file's Начислено and
					// Уплачено amounts must also be zero.
					if (fis0114) // РСВ-1 без ненульовы сведений в АДВ6_2, 6_1 и 6_2.
					{

						if ( (coryear == 2011 && reperv == 12) ) { //ПОДХОДЯЩИЙ промежуток
							if (szv3 > 0){
								warnComplect(substInfo(parser, "Внимание!\r\nДля импорта выбран расчет по форме РСВ-1 за отчетный период {период}, не содержащий начислений, вместе со сведениями о сумме выплат и вознаграждений (форма СЗВ-6-3).\r\nСогласно правилам проверки, опубликованным на сайте Пенсионного Фонда РФ (http://www.pfrf.ru/userdata/rabotodatelyam/persuchet/otchet_per/pravila_proverki_2.doc),  формы СЗВ-6-3 не должно быть в пакете.\r\nВы уверены, что необходимо отправить все выбранные документы?"));
							}
							else {
								if (szv2 > 0) {
									foreach (PFRFileParser p in parsedPFRFiles) {
										if (XmlUtil.getNodeInnerText(p.xml, "ТипДокумента", "*") == "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ" && XmlUtil.getNodeInnerText(p.xml, "ВидФормы", "*") == "СЗВ-6-2") {
											XmlNodeList nl = p.xml.GetElementsByTagName("Начислено");
											checkForZeroSumma(nl);
											nl = p.xml.GetElementsByTagName("Уплачено");
											checkForZeroSumma(nl);
										}
									}
								}
							}
						}
					}
					else { // РСВ-1 не с ненулевыми сведениями
						// A non-zero calculation is rejected only for 2011 period 12. Non-zero
						// calculations for other periods pass this check unchanged.
						if ((reperv == 12 && coryear == 2011))
							throw new RegularExceptionWithMessage(
									"Ошибка! Не прошла проверка на комплектность сведений! " +
									"В набор должны входить формы РСВ-1, АДВ-6-2, СЗВ6-3 и хотя бы одна из форм СЗВ-6-1/СЗВ-6-2.", "WARN");
					}
				}
			}
		}

		/// <summary>
		/// для дальнейшей проблемы с СЗВ  по СЗВ-6-2: смотрим суммы.
		///видимо сумма сведений на страховую и накопительную должны быть 0. Найди ненулевое - подними ошибку.
		/// </summary>
		/// <param name="nodes">Элементы сведения</param>
		private void checkForZeroSumma(XmlNodeList nodes)
		{
			// Only nodes whose parent is one of the two sum elements are tested. Any non-zero
			// value throws, and the message uses the period of the first parsed file, not the file
			// being scanned.
			foreach (XmlNode chi in nodes)
			{
				string pn = chi.ParentNode.Name;
				if ((pn == "СуммаВзносовНаСтраховую") || (pn == "СуммаВзносовНаНакопительную"))
					if (!isZero(chi.InnerText)) 
						throw new RegularExceptionWithMessage(substInfo(parsedPFRFiles[0], "Ошибка!\r\nНевозможно импортировать расчет по форме РСВ-1 за отчетный период {период}, не содержащий начислений вместе с индивидуальными сведениями, содержащие начисления!"), "WARN");
			}
		}
		#endregion

		#region Смена строк и предупреждения complect
		/// <summary>
		/// заменяет и пересчитывает строковую смесь (с заменой тэгов)
		/// </summary>
		/// <param name="parser"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		protected string substInfo(PFRFileParser parser, string msg) {
			// Replaces both placeholders wherever they occur. A message containing neither is
			// returned unchanged.
			return msg.Replace("{тип формы}", parser.Description).Replace("{период}", parser.ReadableReportPeriod);
		}
		/// <summary>
		/// Если в предупреждении не согласены - выходим через исключение, если согласны - дальше продолжаем.
		/// </summary>
		/// <param name="s">Строка предупреждения</param>
		protected void warnComplect(string s) {
			// Declining the dialog throws a plain Exception rather than the ImportCancelException
			// used in checkImportAvailability, and the dialog comes from GenericArmGUI.
			if (!GenericArmGUI.getInstance().showWarningDlg(s)) throw new Exception("Импорт отменен пользователем по причине выявленных ошибок комплектности."); 
		}
		#endregion

		/// <summary>
		/// Формирует строку для описания пачки.
		/// </summary>
		/// <param name="firstDocType">первый тип документа пачки</param>
		/// <returns>Строка с описанием.</returns>
        protected override string generateDescription(string firstDocType)
        {
            // The description is fixed and does not depend on firstDocType.
            return "Сведения РСВ + ИС";
        }
    }
}
