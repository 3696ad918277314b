/*
 * Imports 2-НДФЛ XML files as NALOG534NDFL documents. Names starting with NO_ go to the base
 * parser; other names are read here. That path loads headers through hr, requires the НДФЛ2 root,
 * takes the year from ГодДох, fills codes from hr and the file name, and runs the MNS file parser,
 * letting the user ignore reported errors. IsNewDover, fixed in init from a cutover date, selects
 * the warrant generator and schema.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml;
using System.Xml.Serialization;
using MelveLin.transport;
using MelveLin.GUI;
using System.Linq;
using System.Windows.Forms;
using MelveLin.mns;
using CourierPluginNalogPFR.standard_plugins.nalog534.TC;



namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[CourierDocPlugin]
	public class ImportNDFLDocPlugin : ImportNalogXmlPlugin534
	{
		/// <summary>
		/// Becomes true in init when getNewDoverFormatDate is earlier than the current time.
		/// </summary>
		protected bool IsNewDover = false;
	
		protected override void init()
		{
			docType = "NALOG534NDFL";
			this.mode141 = false;
			// Matches whole names only: either NO_NDFL2_ followed by 4-digit, 4-digit, 12- or
			// 19-character and 8-digit segments with a tail of 0-9 _ - A-Z, or ДОХОД_2НДФЛ_
			// followed by 4-digit, 12-/19-character/1-20-digit and 8-digit segments with a tail of
			// 0-9 _ - A-F; both end in .xml.
			filemask = @"^(NO_NDFL2_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Z]{1,36}\.xml|ДОХОД_2НДФЛ_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3}|\d{1,20})_\d{8}_[0-9_\-A-F]{1,36}\.xml)$";
			
			this.IsNewDover = CourierPluginNalogPFR.standard_plugins.nalog534.TC.ImportTCZayavPlugin534.getNewDoverFormatDate().CompareTo(DateTime.Now) < 0;
			
			isPreviewDocEnabled = true;
		}
		
		/// <summary>
		/// Разбор xml-файла и проверка его контента
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="content"></param>
		/// <returns></returns>
		protected override bool parseFile(string filename, byte[] content)
		{
			// Upper-casing makes the NO_ test case-insensitive.
			if (filename.ToUpper().StartsWith("NO_")) return base.parseFile(filename, content);
			else
			{
				GenericArmGUI.showProgressForm("Чтение и проверка файла");
				createXMLHeaderReader(filename);
				hr.parse(filename, content); //прочитать заголовки
				
				XmlDocument xdoc = XmlUtil.loadFromBytes(content);

				// Any other root name shows a warning and rejects the file.
				if (xdoc.DocumentElement.Name != "НДФЛ2")
				{
					GenericArmGUI.getInstance().showWarningMessage("В документе не обнаружен корневой тэг НДФЛ2.\r\nСкорее всего, это файл нового формата (5.0х) с именем как у формата 4.0x - на стороне НО такой файл будет гарантированно отвергнут.\r\nОбратитесь к производителю ПО, сгенерировавшему файл, за исправлением, или в Центр поддержки клиентов, где Вам помогут привести файл в соответствие с требованиями ФНС вручную!");
					return false;
				}
				
				try
				{
				   // If ГодДох is missing, the indexer returns null and InnerText throws, which
				   // leads to the fallback year 2010.
				   hr.PeriodYear = xdoc.GetElementsByTagName("ГодДох")[0].InnerText;
				}
				catch
				{
					GenericArmGUI.getInstance().showWarningMessage("Не удалось извлечь реквизит Год Дохода - проставлен как 2010 (скорее всего, файл не соответствует формату)");
					hr.PeriodYear = "2010";
				}
				
				xdoc = null;
				
				IdFile = hr.IdFile;
				IdDoc = "";
				
				IdPol = hr.TaxCode; //код налогоплательщика
				innNP = hr.INN;
				kppNP = hr.KPP;

				TaxCode1 = IdPol; //пока заполним, потом постараемся доопределить
			
			//разбиваем имя файла на компоненты КодПол (кем предоставлен, всегда равна КодНО), КодПол (кому он предназначен)
				string[] fparts = filename.Split('_');

				//дефолтная инициализация для 1151078
				if (IdPol.Length == 0)
				{
					// With an empty header code, IdPol falls back to the fourth name segment, e.g.
					// ДОХОД_2НДФЛ_A_B_... gives B.
					if (fparts.Length > 3) IdPol = fparts[3];
				}
			
				if (fparts.Length > 2 && fparts[0] == "NO")
					TaxCode1 = fparts[2];

				// KND and PeriodCode are fixed on this path, whatever the headers contain.
				hr.KND = "1151078";
				hr.PeriodCode = "34";

				MNSFileParser fc = engine.getMNSFileParser();
				fc.checkXMLFile( filename, content, "");
				
				// Pumps UI messages and sleeps 50 ms between checks until CheckCompleted is set.
				while (!fc.CheckCompleted)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
			
				errors = fc.Errors;
				GenericArmGUI.hideProgressForm();
				// With errors present, the import continues only when askToIgnoreErrors returns
				// true.
				if (errors != null && errors.Count > 0)
					if(!askToIgnoreErrors(errors, content, "")) return false;
				
				return true;
			}
		}
		
		protected override void parseFileName()
		{
			base.parseFileName();
			// For other names, both tax codes come from the third segment and senderINNKPP from
			// the fourth: ДОХОД_2НДФЛ_A_B_... gives A and B.
			if (internalName.ToUpper().StartsWith("NO_")) return;
			
			string[] fparts = internalName.Split('_');
			TaxCode1 = fparts[2]; //код НО
			TaxCode2 = fparts[2]; //код НО
			senderINNKPP = fparts[3];
		}
		
		protected override void checkIfAccountWarrantNeeded()
		{
			// Names starting ДОХОД_2НДФЛ skip the base warrant check entirely.
			if (!originalFileName.ToUpper().StartsWith("ДОХОД_2НДФЛ")) // new dover file from NP
				base.checkIfAccountWarrantNeeded();
		}
	
		protected override MemoryFile generateWarrantInternal(CourierAbonent predstLico, string taxcode1, string taxcode2)
		{
			// Before the cutover, WarrantUtils builds the warrant with doverFilenamePrefix; after
			// it, the base generator is used, in step with getWarrantXsdName.
			if (!IsNewDover)
				return WarrantUtils.generateWarranInternal(document, predstLico, taxcode1, taxcode2, doverFilenamePrefix);
			else
				return base.generateWarrantInternal(predstLico, taxcode1, taxcode2);
		}
		
		protected override string getWarrantXsdName()
		{
			if (!IsNewDover)
				return WarrantUtils.DOVER_SCHEMA_NAME;
			else
				return WarrantUtils.ON_DOV_SCHEMA_NAME;
		}
		
	}
}
