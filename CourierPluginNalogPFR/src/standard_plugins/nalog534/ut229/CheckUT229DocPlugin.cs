/*
 * Validates a UT229 document by first checking the main document content and then every XML
 * attachment whose name begins with one of the listed prefixes. Attachments larger than 10 MB are
 * checked through a temporary file path, and smaller ones from their in-memory bytes. On failure,
 * incorrectAttachment holds the failing attachment, or null when the main content failed.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.mns;
using MelveLin.GUI;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229 {	
	[CourierDocPlugin]
	public class CheckUT229DocPlugin : CourierPluginNalogPFR.standard_plugins.nalog534.TC.CheckTCDocPlugin {
		
		protected override void init() {
			this.docType = "UT229";
		}
		
		/// <summary>
		/// The list is empty, so the plugin declares no alias types besides its own docType.
		/// </summary>
		public override List<string> getPluginAliasTypes(){
			return new List<string>();
		}
	
		public override bool check() {
			// The main content is checked first, and a failure here ends the check before any
			// attachment is read.
			byte[] docContent = document.getDocContent();
			bool checkResult = check(document.filename, docContent);
			
			if(!checkResult) {
				incorrectAttachment = null;
				return false;
			}
			
			//У реестра нет вложений
			if(document.Code == "1165034") return checkResult;
			
			List<CourierAttachment> attachments = document.getAttachments("приложение");
			foreach(CourierAttachment attachment in attachments) {
				string attNameLower = attachment.FileName.ToLower();
				// Names are lowercased first, so the extension and prefix tests ignore case, and
				// files that do not match are skipped rather than failed.
				if(!attNameLower.EndsWith(".xml")) continue;
				//маски имён файлов вложений: NO_NP, ON_NP, UT_, SR_, KO_
				if(!attNameLower.StartsWith("no_") && 
				   !attNameLower.StartsWith("on_") &&
				   !attNameLower.StartsWith("ut_") &&
				   !attNameLower.StartsWith("sr_") &&
				   !attNameLower.StartsWith("ko_")) continue; 
				
				// The limit is 10 × 1024 × 1024 = 10,485,760 bytes. A 10,485,761-byte attachment
				// is written to a temporary file and checked by path with null content, and the
				// temporary folder is cleared straight after.
				const long SIZE_10_MB = 10L*1024*1024;
				if(attachment.Size > SIZE_10_MB) {
					string attPath = attachment.getFileToTmp();
					checkResult = check(attPath, null);
					GenericArmGUI.clearTmpFolder();
				} else {
					checkResult = check(attachment.FileName, attachment.getFile());
				}
				// The first failing attachment stops the loop.
				if(!checkResult) {
					incorrectAttachment = attachment;
					return false;
				}
			}
			// When no attachment qualifies, this is still the true result of the main check.
			return checkResult;		
		}
	}
}
