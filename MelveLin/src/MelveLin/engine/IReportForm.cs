using System.Windows.Forms;

namespace MelveLin.engine
{
    /// <summary>
    /// Интерфейс плагина-формы отчета
    /// </summary>
    public interface IReportForm
    {
        /// <summary>
        /// Показать отчет
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        bool showReport(string[] parameters);
        /// <summary>
        /// Наименование отчета
        /// </summary>
        string reportName { get; set; }
    }
}
