using System;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин импорта документов своего типа из файлов
    /// </summary>
    public interface IImportDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Импорт файла (для многофайлового импорта - имена через "|")
        /// </summary>
        bool import(string filename);

        bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage);

        /// <summary>
        /// Импортируется ли документ из нескольких файлов сразу
        /// </summary>
        bool isMultiFile();

        /// <summary>
        /// Тип фильтра (DefaultFileParsingFilter), отбирающего подходящие файлы в диалоге выбора
        /// </summary>
        Type getFileParsingFilterType();

        /// <summary>
        /// Фильтр диалога выбора файла
        /// </summary>
        string getFileDialogFilter();
    }
}
