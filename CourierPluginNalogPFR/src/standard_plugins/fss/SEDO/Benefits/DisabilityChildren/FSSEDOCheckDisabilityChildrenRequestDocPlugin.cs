using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /////<summary>
	/// Плагин проверки документов до импорта в систему.
	///
	/// Правильной формат: ФССЭДО_ФСС:ЗаявВозмРасхДетИнв_[A-ZА-Я0-9]{10,36}_<регномерПФР:7>_<ГГГГММДДччммсс>_[a-z0-9]{32}.xml
	///
	///</summary>
	[CourierDocPlugin]
    public class FSSEDOCheckDisabilityChildrenRequestDocPlugin : CheckFSSDocPlugin
    {
		 /////<summary>
		 /// Настройки класса перед проверкой на соответствие правилам
		 ///</summary>
		protected override void init()
		{
			// The checked file must be of this type and code, matching the values the import
			// plugin sets.
			docType="ФССЭДО";
			code="ЗаявВозмРасхДетИнв";
			LifeSpanCode= "ЗаявВозмРасхДетИнв";
		}
		
		/// <summary>
		/// The version is fixed, so any version inside the file is not read.
		/// </summary>
		protected override string getFSSFormatVersion(XmlDocument xmlDoc)
		{
			return "1.0";
		}
	}
}
