using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using System;

namespace CourierNETLib.Utils
{
    /// <summary>
    /// Вспомогательный класс для работы со справочникам
    /// </summary>
    public static class CourierReferenceUtils
    {
        /// <summary>
        /// Отображает выбор значения из справочника
        /// </summary>
        /// <param name="title">Заголовок справочника</param>
        /// <param name="referenceCategory">Имя внутренней категории справочника</param>
        /// <param name="filter">Фильтр по значения категории справочника</param>
        /// <param name="beforeChoose">Обработчик вызываемый перед показом формы</param>
        /// <param name="clientFilter">Фильтр на клиентской стороне</param>
        /// <param name="noRecordsWarningMsg">Сообщение о том, что записи не найдены</param>
        /// <returns>Выбранное значение</returns>
        public static CourierRefEntry selectFromReference(string title, string referenceCategory, string filter = "", Action<ReferenceForm> beforeChoose = null,
            Func<CourierRefEntry, bool> clientFilter = null, string noRecordsWarningMsg = "")
        {
            // The form is disposed when the method returns, so the chosen entry must be read
            // before leaving the using block.
            using (ReferenceForm frmRef = new ReferenceForm())
            {
                frmRef.Engine = CourierEngine.Instance;
                frmRef.NoRecordsWarningMsg = noRecordsWarningMsg;
                frmRef.clientFilter = clientFilter;
                try
                {
                    // Setting the category can throw when it is not in references.xml or a stored
                    // key is not found; that failure is logged and turned into a message for the
                    // user.
                    frmRef.Text = title;
                    frmRef.CategoryName = referenceCategory;
                }
                catch (Exception ex)
                {
                    RennefenLogger.error("Ошибка вызова справочника по кнопке", ex);
                    // This is always empty, so the message gets nothing extra from it.
                    String errCategory = "";
                    throw new RegularExceptionWithMessage("Ошибка обращения к справочнику [" + referenceCategory + "]" + errCategory +
                        ":\r\n" + ex.Message + "\r\nВозможные причины - отсутствие нужной категории в файле references.xml, отсутствие выбранного ранее значения с заданным ключом.", "ERROR");
                }
                // The filter, the client filter and the beforeChoose hook are set after the
                // category, and the hook runs last, just before the dialog opens.
                frmRef.Filter = filter;
                beforeChoose?.Invoke(frmRef);
                return frmRef.showSelectSingleDialog();
            }
        }
    }
}
