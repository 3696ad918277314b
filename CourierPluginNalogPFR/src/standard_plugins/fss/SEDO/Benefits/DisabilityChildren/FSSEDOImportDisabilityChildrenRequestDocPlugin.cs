using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /////<summary>
	/// Плагин, выполняющий импорт документа "Заявление о возмещении произведенных расходов по обеспечению детей-инвалидов техническими средствами реабилитации, включая протезно-ортопедические изделия, и санаторно-курортным лечением - 309915 " в ФССЭДО.
	///
	/// В системе дополнительные файлы для этого плагина не формируются.
	///</summary>
	[CourierDocPlugin]
	 public class FSSEDOImportDisabilityChildrenRequestDocPlugin : ImportFSSEDODocPlugin
	{	
		 /////<summary>
		 /// Инициализация плагина
		 ///</summary>
		protected override void init()
		{
			base.init();
			docType="ФССЭДО";
			code="ЗаявВозмРасхДетИнв";
			messageType = "120"; //Запрос - заявление о возмещении расходов ...
        }

        /// <summary>
        /// No extra file name check is applied beyond the one done by the check plugin.
        /// </summary>
        protected override bool customCheck(string filename)
        {
            return true;
        }


	     protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckDisabilityChildrenRequestDocPlugin();
        }

        public override string getFileDialogFilter()
        {
            // 309915
            string title = FSSEDOReference.getSubjectFSS(messageType);
            // The first filter pair suggests the expected file name pattern; the second allows
            // choosing any XML file.
            return title + "|disabilityChildrenRequest_*.xml|Все XML-файлы|*.xml";
        }
	}
}
