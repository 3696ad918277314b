using MelveLin.util;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
/// Класс для импорта РСВ-1 2014
/// </summary>
    public class PFRRSV2014ParsingFilter : PFRRSVParsingFilter
    {
        public override bool isContentSuitable()
        {
            // Three things must hold: the package type, the root node (an empty root is also
            // accepted), and a reporting year of 2014, 2015 or 2016.
            bool yearConfirm = (header.docType == "ПАЧКА_РСВ" || header.docType == "РАСЧЕТ_ПО_ВЗНОСАМ_ПО_ДОПОЛНИТЕЛЬНОМУ_ТАРИФУ_ЛЭВС") && (header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2014" || header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_2015" || header.docRootNode == "РВ-3" || header.docRootNode == "РАСЧЕТ_ПО_ВЗНОСАМ_НА_ДОПОЛНИТЕЛЬНОЕ_СОЦИАЛЬНОЕ_ОБЕСПЕЧЕНИЕ" || String.IsNullOrEmpty(header.docRootNode)) && (header.reportingYear == "2014" || header.reportingYear == "2015" || header.reportingYear == "2016");

            //Опознаем РВ-3 2014-16 по номеру свидетельства
            if (header.docRootNode == "РВ-3" && header.regNumber != Courier.NET.engine.CourierEngine.Instance.LocalOrganization.code)
                yearConfirm = false;

            return yearConfirm;
        }

        public override string getFileDialogTitle()
        {
            return "Импорт сведений РСВ с 2014-2015 года с автоподбором приложений.";
        }
    }


    /// <summary>
    /// Класс для импорта СЗВ-К.
    /// </summary>
    class PFRSZVKParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СЗВ-К"))
                return base.isContentSuitable();
            else
                return false;
        }

        /// <summary>
        /// Название диалога выбора файлов для каждого класса, у разных отчетов они используются для того, чтобы в одном и том же каталоге фильтровать отчеты этих видов.
        /// </summary>
        /// <returns></returns>
        public override string getFileDialogTitle()
        {
            return "Импорт файлов СЗВ-К";
        }
    }
}
