using System;
using MelveLin.util;
using Courier.NET;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
	/// <summary>
	/// Источник разбора входящей формы ИОН версии 5.04 для ФНС (подпись/архив/контейнер)
	/// </summary>
	public class ION504ParsingFilterPlugin : ION501ParsingFilterPlugin
	{
		public override bool isContentSuitable()
		{
			// The version must be set before the base check runs, since the base compares the
			// content against requiredVersion.
			requiredVersion = "5.04";
			return base.isContentSuitable();
		}

		public override string getFileDialogTitle()
		{
			return "Выберите файл ИОН версии 5.04:";
		}
	}

	/// <summary>
	/// Источник разбора входящей формы ИОН версии 5.03 для ФНС (подпись/архив/контейнер)
	/// </summary>
	public class ION503ParsingFilterPlugin : ION501ParsingFilterPlugin
	{
		public override bool isContentSuitable()
		{
			requiredVersion = "5.03";
			return base.isContentSuitable();
		}

		public override string getFileDialogTitle()
		{
			return "Выберите файл ИОН версии 5.03:";
		}
	}

	/// <summary>
	/// Прием/отправка транспортного пакета для ФНС (квитки на ед. отправку, сообщения об ошибках, подтверждение отправки)
	/// </summary>
	[Courier.NET.engine.CourierDocPluginAttribute()]
	public class IONEodResultDocPlugin534 : FNSServiceDocPlugin
	{
		protected override void init()
		{
			base.init();
			code = "06_07";
		}

		/// <summary>
		/// Names starting with "IU_" in any letter case are typed as a response; all others fall
		/// back to the base rule.
		/// </summary>
		protected override string getNorraVelDocType(string filename, string docType)
		{
			string fileup = filename.ToUpper();
			if (fileup.StartsWith("IU_")) return "response";
			return base.getNorraVelDocType(filename, docType);
		}
	}

	/// <summary>
	/// Прием/отправка транспортного пакета для ФНС (подтверждение СОС)
	/// </summary>
	[Courier.NET.engine.CourierDocPluginAttribute()]
	public class IONSOSDeliveryCnfrmDocPlugin534 : FNSServiceDocPlugin
	{
		protected override void init()
		{
			base.init();
			code = "06_10";
		}

		/// <summary>
		/// Names starting with "PD_" in any letter case are typed as a date confirmation; all
		/// others fall back to the base rule.
		/// </summary>
		protected override string getNorraVelDocType(string filename, string docType)
		{
			string fileup = filename.ToUpper();
			if (fileup.StartsWith("PD_")) return "requestDateConfirmation";
			return base.getNorraVelDocType(filename, docType);
		}
	}
}
