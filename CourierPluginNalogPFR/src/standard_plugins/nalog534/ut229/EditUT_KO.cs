/*
 * Shows attachments of a register document through a filter form. The chosen filter is applied to
 * the attachment XML, and the result is rendered to HTML using the section index and KND code
 * derived from the file name. Placeholders in the HTML are then replaced with taxpayer data read
 * from the main document XML, and the page is shown in a read-only dialog. ON_DOV_ attachments
 * skip filtering, and HTML generation outside this interactive view is switched off.
 */
using Courier.NET.DB;
using MelveLin.VisualControls;
using MelveLin.GUI;
using Courier.NET.GUI;
using System;
using System.Windows.Forms;
using Courier.NET.ui.classforms;
using MelveLin.engine;
using Courier.NET.engine;
using System.Collections.Generic;
using System.IO;
using MelveLin.util;
using MelveLin.mns;
using System.Xml;
using MelveLin;
using Courier.NET;
using Courier.NET.standard_plugins;
using Courier.NET.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
	/** вариант фильтрации для документов по схеме Reestr_KO_v1.0.xsd */
	[CourierDocPlugin]
	public class EditUT_KO: EditUT229Plugin534 {
		
		protected override void init() {
			base.init();
			// Set after base.init, so this value replaces any code the base assigns.
			this.code = "РЕЕСТР";
		}
		
		/// <summary>
		/// Only the first attachment is shown. A document without attachments gets an error message
		/// and nothing else.
		/// </summary>
		public override void view() {
			List<CourierAttachment> atts = document.getAttachments();
			if(atts.Count == 0) {
				CourierGUI.Instance.showErrorMessage("Нет вложений у документа!");
				return;
			}
			viewAttachment(atts[0], "");
		}
		
		/// <summary>
		/// Pairs the section index with the KND code that the HTML viewer needs for the chosen
		/// attachment.
		/// </summary>
		struct IndexKnd {
			public string index { get; set;}
			public string knd { get; set;}
		}
		
		/** Определение кодов раздела, подраздела и КНД по имени файла*/
		private IndexKnd getIndex(string attNAme) {
			// The fixed prefixes are tested first. Four of them return early with their own bases
			// ("00001"/"501", "00052"/"552"), and all others end with base "00051"/"551". For
			// example, KO_RRAKZ.201.19.2_ gives index "0000115" and KND "1150115".
			IndexKnd ik = new IndexKnd();
			const string KNDPart = "11";
			Dictionary<string, string> sub = new Dictionary<string, string>();
			sub.Add("TD", "10");
			sub.Add("TRD", "11");
			sub.Add("ZDN", "12");
			sub.Add("TRIN", "13");
			sub.Add("AVN", "14");
			sub.Add("MOR", "15");
			sub.Add("GDTR", "16");
			sub.Add("DPR", "17");
			sub.Add("PRVZ", "18");
			sub.Add("NFTS", "19");
			sub.Add("NEFT", "20");
			sub.Add("GAZ", "21");
			sub.Add("GDPRVZ", "22");
			sub.Add("AVPRVZ", "23");

			//определим индекс раздела/подраздела и КНД отчета
			string subCode;
			string attUpper = attNAme.ToUpper();
			if(attUpper.StartsWith("KO_RR198.7.3TD")) {
				subCode = "24";
			} else if(attUpper.StartsWith("KO_RR198.7.34TD")) {
				subCode = "25";
			} else if(attUpper.StartsWith("KO_RRTDCN23.2_")) {
				subCode = "26";
			} else if(attUpper.StartsWith("KO_RRDTEG.2_")) {
				subCode = "28";
			} else if(attUpper.StartsWith("KO_RRAKZ.201.19.2_")) {
				subCode = "15";
				return new IndexKnd() { index = "00001"+subCode, knd=KNDPart+"501"+subCode};
			} else if(attUpper.StartsWith("KO_RRAKZ.201.29.2_")) {
				subCode = "16";
				return new IndexKnd() { index = "00001"+subCode, knd=KNDPart+"501"+subCode};
			} else if(attUpper.StartsWith("KO_RRTD165-21.2_")) {
				subCode = "21";
				return new IndexKnd() { index = "00052"+subCode, knd=KNDPart+"552"+subCode};
			} else if(attUpper.StartsWith("KO_RRTD165-22.2_")) {
				subCode = "22";
				return new IndexKnd() { index = "00052"+subCode, knd=KNDPart+"552"+subCode};
			} else {
				// The text between "KO_RR" and "NDS.2_" is the dictionary key. For example,
				// "KO_RRTRDNDS.2_a.xml" gives "TRD", then "11", then index "0005111" and KND
				// "1155111".
				string attUpperSkob = attNAme.Substring("KO_RR".Length);
				int idx = attUpperSkob.IndexOf("NDS.2_");
				if(idx < 0) {
					// This and the missing-key exception below reach the catch in viewAttachment
					// and are shown as an error.
					throw new Exception("В имени файла не найден фрагмент NDS.2_: "+attNAme);
				}
				attUpperSkob = attUpperSkob.Substring(0, idx);
				if(!sub.ContainsKey(attUpperSkob)) throw new Exception("Не найден индекс по имени файла вложения: "+attNAme);
				subCode = sub[attUpperSkob];
			}
			return new IndexKnd() { index = "00051"+subCode, knd=KNDPart+"551"+subCode};
		}
		
		private string getViewTitle() {
			return "Просмотр документа "+document.filename+" "+document.description;
		}
		
		/// <summary>
		/// Filled from the main document and used only to replace placeholders in the generated
		/// HTML. Fields not found in the XML stay null.
		/// </summary>
		struct MAIN_INFO {
			public string inn { get; set;}
			public string kpp { get; set;}
			public string naimorg { get; set;}
			public string period { get; set;}
			public string year { get; set;}
			public string formreorg { get; set;}
			public string inn_reorg { get; set;}
			public string kpp_reorg { get; set;}
			public string kod_nd { get; set;}
			public string name_nd { get; set;}
			public string numcorr_nd { get; set;}
		}
		
		private MAIN_INFO readInfoFromMainDoc() {
			MAIN_INFO mi = new MAIN_INFO();
			Stream mainStream = document.getStream();
			XmlDocument docXml = new XmlDocument();
			// A null resolver keeps the XmlDocument from fetching external resources referenced by
			// the XML.
			docXml.XmlResolver = null;
			docXml.Load(mainStream);
			// Period, year, code, name and correction number are all attributes of the Документ
			// element.
			mi.period = XmlUtil.getAttrValue(docXml.DocumentElement.SelectSingleNode("Документ"), "Период");
			mi.year = XmlUtil.getAttrValue(docXml.DocumentElement.SelectSingleNode("Документ"), "ОтчетГод");
			mi.kod_nd = XmlUtil.getAttrValue(docXml.DocumentElement.SelectSingleNode("Документ"), "НДКод");
			mi.name_nd = XmlUtil.getAttrValue(docXml.DocumentElement.SelectSingleNode("Документ"), "ИмяФайлАкц");
			mi.numcorr_nd = XmlUtil.getAttrValue(docXml.DocumentElement.SelectSingleNode("Документ"), "НомКоррНД");
			XmlNode svNpNode = docXml.DocumentElement.SelectSingleNode("Документ/СвНП/НПЮЛ");
			if(svNpNode == null) {
				// Without a legal-entity node the taxpayer is read as an individual, so kpp and
				// the reorganisation fields stay unset.
				svNpNode = docXml.DocumentElement.SelectSingleNode("Документ/СвНП/НПФЛ");
				mi.inn = XmlUtil.getAttrValue(svNpNode, "ИННФЛ");
				XmlNode fioNode = svNpNode.SelectSingleNode("ФИО");
				if(fioNode != null) {
					string fam = XmlUtil.getAttrValue(fioNode, "Фамилия");
					string imya = XmlUtil.getAttrValue(fioNode, "Имя");
					string otch = XmlUtil.getAttrValue(fioNode, "Отчество");
					// The name is built as "surname, given name", with ", patronymic" appended
					// only when that attribute is not blank.
					mi.naimorg = fam+", "+imya;
					if(!string.IsNullOrWhiteSpace(otch)) mi.naimorg = mi.naimorg +", "+otch;
				}
			} else {
				mi.inn = XmlUtil.getAttrValue(svNpNode, "ИННЮЛ");
				mi.naimorg = XmlUtil.getAttrValue(svNpNode, "НаимОрг");
				mi.kpp = XmlUtil.getAttrValue(svNpNode, "КПП");
				// Reorganisation data is optional, and its fields stay null when the node is
				// absent.
				XmlNode svReorgNode = svNpNode.SelectSingleNode("СвРеоргЮЛ");
				if(svReorgNode!= null) {
					mi.inn_reorg = XmlUtil.getAttrValue(svReorgNode, "ИННЮЛ");
					mi.kpp_reorg = XmlUtil.getAttrValue(svReorgNode, "КПП");
					mi.formreorg = XmlUtil.getAttrValue(svReorgNode, "ФормРеорг");
				}
			}
			return mi;
		}
		
		private bool is2018(string s) {
			// This comparison ignores case, and the result tells the filter form which variant of
			// the layout to use.
			return s.ToUpper().StartsWith("KO_RR198.7.3TD") || s.ToUpper().StartsWith("KO_RR198.7.34TD") || s.ToUpper().StartsWith("KO_RRAKZ.201");
		}
		
		public override void viewAttachment(CourierAttachment attachment, string parameter) {
			try {
				// Power-of-attorney files bypass filtering and are shown with extra info added to
				// their content.
				if(attachment.FileName.ToUpper().StartsWith("ON_DOV_")) {
					byte[] extraInfoCont = this.getAttContentWithExtraInfo(attachment);
					MNSFileViewerUtil.viewXMLMNSFile(attachment.FileName, extraInfoCont, true, "");
					return;
				}
				
				using(var fsDb = attachment.getFileStream())
				using(var ms = new MemoryStream()) {
					ReestrFilterForm filterForm = new ReestrFilterForm(attachment);
					filterForm.set2018(is2018(attachment.FileName));
					// If the user cancels the filter form, nothing is shown.
					if(!filterForm.showFilterForm()) {
						//ничего не показываем, ибо отказались
					} else {
						XmlTagFilterUtil filterUtil = new XmlTagFilterUtil();
						// The default is "217" when the reestr_ko setting is absent. int.Parse
						// throws on non-numeric text, and the catch below reports it.
						string maxFilterTags = CourierEngine.Instance.getSetting("reestr_ko", "maxFilterTags", "217");
						RennefenLogger.info("максимальное число тегов: "+maxFilterTags);
						int intMaxFilterTags = int.Parse(maxFilterTags);
						filterUtil.setMaxFilterTags(intMaxFilterTags);
						
						string attFileName = attachment.FileName;
						// This runs before filtering, so an unrecognised file name fails without
						// reading the XML.
						IndexKnd ik = getIndex(attachment.FileName);
						string subPod = ik.index;
						string knd = ik.knd;
												
						filterUtil.setFilename(attFileName);
												
						//************ фильтруем подготовленный файл *********
						string attNameLower = attachment.FileName.ToUpper();
						// The attachment stream is filtered according to the form's choices, then
						// saved into the memory stream to get the bytes the viewer takes.
						XmlDocument newDoc = filterUtil.filterXmlStream(fsDb, filterForm, null);
						
						newDoc.Save(ms);
						byte[] attFileCont = ms.ToArray();
						
						RennefenLogger.info("завершена фильтрация "+attachment.FileName);
						RennefenLogger.info(string.Format("TagsCount={0}, xmlSize={1}, начинаем создавать html...", filterUtil.TagsCount, attFileCont.Length));
						
						//********** показываем отфильтрованный документ
						string htmlFileName = MNSFileViewerUtil.viewXMLMNSFileOnlyHtml(attFileName, attFileCont, knd, document.version, subPod, false, "", false);
						// When no HTML file name comes back, the method returns without opening a
						// dialog.
						if(string.IsNullOrWhiteSpace(htmlFileName)) return;
						FileInfo fi = new FileInfo(htmlFileName);
						RennefenLogger.info("html size: "+fi.Length+" ("+TextUtils.verboseFileSize(fi.Length)+")");
						
						// The main document is read only after the HTML exists, because its values
						// fill the placeholders written into that file.
						MAIN_INFO mi = readInfoFromMainDoc();
						
						filterForm.replaceStubsInHtml(htmlFileName, (sb) => {
							sb.Replace("INN_STUB", mi.inn);
							sb.Replace("INN_REORG", mi.inn_reorg);
							sb.Replace("KPP_REORG", mi.kpp_reorg);
							sb.Replace("KPP_STUB", mi.kpp);
							sb.Replace("#formreorg#", mi.formreorg);
							sb.Replace("#period#", mi.period);
							sb.Replace("#otchetgod#", mi.year);
							sb.Replace("#nameorg#", mi.naimorg);
							sb.Replace("#kodND#", mi.kod_nd);
							sb.Replace("#nameND#", mi.name_nd);
							sb.Replace("#numcorrND#", mi.numcorr_nd);
						});
						
						// The suggested name turns "KO_RRTRDNDS.2_a.xml" into
						// "KO_RRTRDNDS.2_a_filtered.xml", and editing is turned off.
						using(ViewDocForm viewForm = new ViewDocForm()) {
							viewForm.Text = filterForm.getViewTitle(document);
							viewForm.Filename = Path.GetFileNameWithoutExtension(attachment.FileName)+"_filtered.xml";
							viewForm.IsDocEditable = false;
							GenericArmGUI.navigate(viewForm.WebBrowser, "file://"+htmlFileName);
							viewForm.WebBrowser.Navigate(htmlFileName);
							viewForm.ShowDialog();
						}
					}
				}
			} catch(Exception e) {
				// Any failure in the steps above, including XML loading and getIndex, ends in this
				// single error message.
				CourierGUI.Instance.showErrorMessage("Ошибка просмотра вложения", e);
			}
		}
		
		public override bool generateHtmlIfPossible(string outHtmlFileName) {
			// Returning false means no HTML is produced for the whole document outside the
			// interactive view. The attachment variant below does the same.
			return false;
		}
		
		public override bool generateHtmlForAttachmentIfPossible(CourierAttachment att, string outHtmlFileName) {
			return false;
		}

	}
}
