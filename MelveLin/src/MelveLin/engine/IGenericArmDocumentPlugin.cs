using Courier.NET.engine;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин-тип документа, предоставляет дополнительные данные о документе указанного типа
    /// </summary>
    public interface IGenericArmDocumentPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Когда выполняется действие из контекстного меню с документом, то чтобы перейти на нужную
        /// папку (например, после "поставить в очередь", переходить из входящих в исходящие), плагину
        /// типа документа будет запрошено имя папки-результата действия
        /// </summary>
        string GoToFolder { get; set; }
        /// <summary>
        /// Если действие требует обновления счетчиков, то потребуется указать имена папок, у которых это необходимо сделать
        /// </summary>
        string[] HotCountFoldersToRefresh { get; set; }
        /// <summary>
        /// Возвращает иконку типа документа
        /// </summary>
        /// <returns></returns>
        string getDocTypeIcon();
        /// <summary>
        /// Возвращаем иконку статуса документа типа
        /// Предполагается, что у каждого typePlugin'a будет неполный набор иконок,
        /// и если иконки не найдено, то будет использоваться иконка, возвращаемая getDocTypeIcon
        /// Потому что por default почти везде будет накладываться self.getDocTypeIcon()
        /// </summary>
        /// <returns></returns>
        string getDocStateIcon();

        /// <summary>
        /// Проверяем отображение действия в АРМе для соответствующего документа
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        bool isActionVisible(string actionName);

        /// <summary>
        /// Проверяем доступность действия в АРМе для соответствующего документа
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        bool isActionEnabled(string actionName);

        /// <summary>
        /// Проверяем анонсируемость для соответствующего документа
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        bool isActionAdvertised(string actionName);

        /// <summary>
        /// Выполняем действие с документом (или не выполняем, если нет таковой возможности)
        /// </summary>
        /// <param name="actionName">имя действия</param>
        /// <param name="parameter">параметр действия</param>
        /// <param name="targets">массив целей, к которым будет применяться данное действие</param>
        /// <returns>Полный либо частичный успех выполнения операции, либо её неудача
        /// полный успех = true;
        /// частичный успех = true;
        /// неудача = false;
        /// </returns>
        bool performAction(string actionName, string parameter = "", params object[] targets);

        /// <summary>
        /// Получить дополнительный оверлей для иконки статуса, если есть таковой, иначе -1
        /// </summary>
        /// <returns></returns>
        int getOverlayIconIndex();
    }
}
