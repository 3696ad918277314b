/*
 * Base setup for FZ229 document exchange. It sets docType FZ229, notice prefix IZ_, exchange 10
 * with transaction 01, the description file TR_INFSOOB.xml, and a map from document type names to
 * two-digit codes, while subclasses replace docType and code. Several base steps are turned off
 * here: main-document parsing and adding a description to the container do nothing, prepareToSign
 * always returns true, and receive notifications are TCReceiveNotificationDoc.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;
using MelveLin.transport;
using System.Security.Cryptography.X509Certificates;
using Courier.NET;
using MelveLin.GUI;
using Courier.NET.GUI;
using MelveLin.mns;
using MelveLin.mns.Format534;
using MelveLin.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
	/// <summary>
	/// Основной модуль пересылки документов ФНС
	/// </summary>
	public class ExchangeFZ229DocPlugin534 : ExchangeIncomingDocPlugin534
	{
		public const string FZ229 = "FZ229";

		protected override void init()
		{
			base.init();
			docType = FZ229;
			izvFilePrefix = "IZ_";

			mainDocType = "документ";
			mainDocTypeCode = "01";
			exchangeType = "Документ";
			exchangeTypeCode = "10";
			transactionType = "ДокументНО";
			transactionTypeCode = "01";

			descriptionFileName = "TR_INFSOOB.xml";
			descriptionDocType = "описание";

			confirmationDocType = "извещениеОПолучении";
			confirmationDocTypeCode = "07";

			// Container type codes; for example подтверждениеДатыОтправки maps to 04, the code
			// ExchangeFZ229DocNOPlugin534 checks when choosing the expected signer.
			docTypeCodes = new Dictionary<String, String>();
			docTypeCodes["приложение"] = "03";
			docTypeCodes["документ"] = "01";
			docTypeCodes["извещениеОПолучении"] = "07";
			docTypeCodes["квитанцияОПриеме"] = "06";
			docTypeCodes["описание"] = "02";
			docTypeCodes["подтверждениеДатыОтправки"] = "04";
			docTypeCodes["уведомлениеОбОтказе"] = "05";
		}

		protected override void parseMainDocument()
		{
		}
		
		protected override ReceiveNotificationDoc createReceiveNotification()
		{
			ReceiveNotificationDoc notification = new TCReceiveNotificationDoc();
			return notification;
		}

		public override bool prepareToSign()
		{
			return true;
		}

		protected override void addDescriptionToContainer(X509Certificate2Collection rcptCerts, UniFormatContainer container)
		{
		}
	}
}
