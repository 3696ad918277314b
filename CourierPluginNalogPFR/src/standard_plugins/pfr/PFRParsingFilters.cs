using MelveLin.util;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Класс для импорта СЗВ-ИСХ.
    /// </summary>
    class PFRSZVIshParsingFilter : PFRParsingFilterPlugin
    {
        /// <summary>
        /// Each filter below accepts only its own header document type and then defers to the base
        /// check. getReportYear is still called first, even though its result is not used.
        /// </summary>
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СЗВ-ИСХ"))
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
            return "Импорт файлов СЗВ-ИСХ";
        }
    }


    /// <summary>
    /// Класс для импорта СЗВ-КОРР.
    /// </summary>
    class PFRSZVKorParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СЗВ-КОРР"))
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
            return "Импорт файлов СЗВ-КОРР";
        }
    }


    /// <summary>
    /// Класс для импорта ОДВ-1.
    /// </summary>
    public class PFRODV1ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("ОДВ-1"))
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
            return "Импорт файлов ОДВ-1";
        }
    }

    /// <summary>
    /// Класс для импорта СЗВ-СТАЖ.
    /// </summary>
    class PFRSZVStazhParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СЗВ-СТАЖ"))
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
            return "Импорт файлов СЗВ-СТАЖ";
        }
    }
}
