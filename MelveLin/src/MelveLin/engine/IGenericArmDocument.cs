using System;
using System.Collections.Generic;

namespace MelveLin.engine
{
    /// <summary>
    /// Контракт общего представдения документа
    /// </summary>
    public interface IGenericArmDocument
    {
        /// <summary>
        /// Ид документа
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Id связаннного документа
        /// </summary>
        Nullable<int> relatedDocId { get; set; }

        /// <summary>
        /// Id оригинального документа
        /// </summary>
        Nullable<int> relatedOriginalDocId { get; set; }

        /// <summary>
        /// Имя файла документа
        /// </summary>
        string filename { get; set; }

        /// <summary>
        /// Тип документа
        /// </summary>
        string docType { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        string description { get; set; }

        /// <summary>
        /// Код документа
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// Версия
        /// </summary>
        string version { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        string state { get; set; }

        /// <summary>
        /// Тип состояния
        /// </summary>
        string extState { get; set; }

        /// <summary>
        /// Входящий или нет
        /// </summary>
        bool isIncoming { get; set; }

        /// <summary>
        /// Имеет ли документ вложения
        /// </summary>
        bool hasAttachments { get; set; }

        /// <summary>
        /// Значения полей документа из БД
        /// </summary>
        Dictionary<string, object> dbFields { get; set; }

        /// <summary>
        /// Возвращает XML документа
        /// </summary>
        /// <returns></returns>
        string getDocContentXML();

        /// <summary>
        /// Определяет доступность действия
        /// </summary>
        /// <param name="action">Действие</param>
        void setActionAvailability(GenericArmAction action);

        /// <summary>
        /// Попытаться заблокировать документ для дальнейших действий с ним
        /// </summary>
        /// <param name="actionName">Имя операции для блокировки. Если существует блокировка
        /// на док. для операции, то действия с ним всё равно будут недоступны, даже с именем
        /// операции e.g., null</param>
        /// <param name="existingBlock">Класс блокировки. Если не смогли заблокировать, то
        /// содержит запись заблокировавшего операцию, в противном случае - null</param>
        /// <returns>true, если удалось заблокировать, false - если не удалось (занято)</returns>
        bool tryLockDocument(String actionName, out MelveLin.DB.IGenericDocBlocking existingBlock);

        /// <summary>
        /// Спросить состояние блокировки документа
        /// </summary>
        /// <returns>Информацию о блокировке, если док. заблокирован, null - в противном случае</returns>
        MelveLin.DB.IGenericDocBlocking queryLockState();

        /// <summary>
        /// Разблокировать документ для дальнейших действий с ним
        /// </summary>
        /// <param name="forceUnlock">Флаг </param>
        /// <returns>true - Если получилось разблокировать, false - в противном случае</returns>
        bool unlockDocument(bool forceUnlock = false);

        /// <summary>
        /// Проверяет был ли документ модифицирован другой стороной во время блокировки
        /// </summary>
        /// <returns>true, если док. был модифицирован, false - иначе</returns>
        bool isDocStateChanged();

        /// <summary>
        /// Создает запись истории в БД (таблица DOC_HISTORY).
        /// </summary>
        /// <param name="alertLevel">Уровень предупреждения</param>
        /// <param name="action">Наименование действия</param>
        /// <param name="comment">Комментарий</param>
        /// <returns></returns>
        bool addDocHistoryItem(String alertLevel, String action, String comment);

        /// <summary>
        /// Группа приоритетности документа (coded, такие обозначения сложились исторически :,( )
        /// 0 - нормальный (normal)
        /// 1 - повышенный (medium priority)
        /// 2 - приоритетный (hi-pri)
        /// 3 - черный (black)
        /// 4 - красный (red)
        /// </summary>
        int PriorityGroup { get; set; }

        /// <summary>
        /// Не прочитан ли документ
        /// </summary>
        bool isUnread();
    }
}
