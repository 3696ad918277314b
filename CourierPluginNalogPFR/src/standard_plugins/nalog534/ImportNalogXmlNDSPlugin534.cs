using System;
using System.Windows.Forms;
using MelveLin.mns;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	//Плагин для возможности импорта файлов с расширением xml в 534 формате, где код получателя 
	//соответст-ет числу 1151001 (НО по доставке)
    //Плагин наследуется от ImportNalogXmlPlugin534 и имеет специфику НДС
    public class ImportNalogXmlNDSPlugin534 : ImportNalogXmlPlugin534
	{
		protected override void init()
		{
			// The base init runs first, so code is set to this plugin's recipient afterwards.
			base.init();
			code = "1151001";
		}

		protected override void extraCheckAttachment(String attName)
		{
			//Сравнение кода корректировки в сопроводительном документе и в приложенном файле
			String deliveryId = hr.CorrNum;
			MelveLin.mns.MNSXmlFileHeaderInfo atth = new MNSXmlFileHeaderInfo("XDesc");
			atth.parse(attName);
			String attachmentId = atth.CorrNum;
			// This is a plain string comparison, so null and empty count as different.
			if (deliveryId != attachmentId)
			{
				// Declining throws and aborts the import. Accepting records the mismatch in
				// FLKWarnings and continues.
				if (!CourierGUI.Instance.showWarningDlg("Номер корректировки в исходном документе \"" + deliveryId + "\" не совпадает с номером корректировки во вложении \"" + attachmentId + "\"\n Продолжить импорт?"))
					throw new Exception("Импорт прекращен из-за обнаруженной ошибки в приложенном файле " + attName + "!");
				FLKWarnings += "Расхождение НомКорр в " + attName + "\r\n";
			}
		}
	}
}
