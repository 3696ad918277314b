/*
 * Processes incoming 2-НДФЛ acceptance results. updateOriginalDocState branches on the main
 * document's type code: 07 marks delivery, and 05 decides EOD_OK or EOD_ERROR from the text of the
 * реестрПринятыхДокументов document; in both branches the resulting extState is saved once at the
 * end. The confirmation overrides give the outgoing reply its doc type 08_06 and container fields.
 */
using System;
using System.Text;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using MelveLin.util;
using System.Xml.Serialization;
using MelveLin.transport;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.TC;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	/// <summary>
	/// Результат приема 2-НДФЛ
	/// </summary>
	[CourierDocPlugin]
	public class ExchangeNDFLRezultatPriema : ExchangeNDFLDocPlugin
	{
		protected override void init() 
		{
			base.init();
			docType = ExchangeNDFLDocPlugin.DOCTYPE534_IN_OUT;
			code = "08_04";
			mainDocType = "протоколПриема2НДФЛ";
			isServiceMsg = false;
			isConfirmationNeeded = true;
			confirmationDocType = "извещениеОПолучении";
			confirmationDocTypeCode = "07";
			// Decided once when init runs: IZ_ON_XSD applies only if the cutover date is already
			// earlier than now.
			if (ImportTCZayavPlugin534.getNewDoverFormatDate().CompareTo(DateTime.Now)<0)
			{
				mainIncomingDocXsdFileName = IZ_ON_XSD;
			}
		}
		
		protected override void updateOriginalDocState()
		{
			if (mainUniDocument.DocTypeCode =="07")			// извещение о получении
			{
				// EOD_OK and EOD_ERROR are final states, so a late receipt notice does not turn
				// them back into DELIVERED.
				if (originalDocument.extState != "EOD_OK" && originalDocument.extState != "EOD_ERROR")
					originalDocument.extState = "DELIVERED";
				originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен НО", document.Id);
			}
			else if (mainUniDocument.DocTypeCode == "05")		// протокол обработки
			{
				IUniFormDocument reestrRsd = incomingContainer.getDocByType("реестрПринятыхДокументов");
				bool accepted = true;			//ФНС 13.11.2014: о положительном результате свидетельствует отсутствие строки "Отсутствуют принятые документы" в реестре
				// The 50 check is on raw byte length, before decoding.
				if (reestrRsd == null || reestrRsd.DocContent.Length < 50)	//при неправильном формате реестра в нем есть только подпись и несколько символов
				{
					accepted = false;
				}
				else
				{
					// Decoded as Windows-1251 and upper-cased so the phrase is found in any case;
					// any registry without that phrase counts as accepted.
					string reestrText = Encoding.GetEncoding(1251).GetString(reestrRsd.DocContent).ToUpper();
					accepted = !reestrText.Contains("ОТСУТСТВУЮТ ПРИНЯТЫЕ ДОКУМЕНТЫ");
				}

				if (accepted)	
				{
					originalDocument.extState = "EOD_OK";
					originalDocument.addDocHistoryItem("INFO", "MAIL", "Форма НДФЛ принята приемным комплексом (обязательно просмотрите реестр, форма может быть принята частично!)",
						document.Id);
					// The modal warning appears only on acceptance, and after the history entry is
					// recorded.
					CourierGUI.Instance.showWarningMessage("Получен реестр принятых документов по НДФЛ.\r\nВ связи с особенностями документооборота НДФЛ, пользователю необходимо обязательно просматривать полученный реестр и протокол обработки.\r\nДокумент считается принятым НО, если обработан хотя бы один блок из отправленных сведений, что НЕ ГАРАНТИРУЕТ полной обработки ВСЕГО пакета.");
				}
				else 
				{
					originalDocument.extState = "EOD_ERROR";
					originalDocument.addDocHistoryItem("WARN", "MAIL", "Форма НДФЛ отвергнута приемным комплексом (пустой реестр принятых)",
						document.Id);
				}
			}
			// For type codes other than 07 and 05, the unchanged extState is written back.
			originalDocument.updateDocExtState(originalDocument.extState);
		}
		
		protected override void initConfirmationDoc(CourierDocument confirmationDoc)
		{
	        confirmationDoc.setDocType(ExchangeNDFLDocPlugin.DOCTYPE534_IN_OUT, "08_06");			
		}
		
		protected override void initConfirmationContainer(UniFormatContainer container)
		{
			container.ExchangeType ="Сведения2НДФЛ";
			container.ExchangeTypeCode = "08";
			container.TransactionType = "ИзвещениеРезультатПриемаНП";
			container.TransactionTypeCode = "06";
		}

	}
}
