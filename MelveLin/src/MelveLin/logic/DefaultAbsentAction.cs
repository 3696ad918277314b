using System;
using MelveLin.engine;

namespace MelveLin.logic
{
    /// <summary>
    /// Действие-заглушка для элемента меню, у которого нет описания в файле действий:
    /// элемент остается привязанным к диспетчеру, но действие недоступно.
    /// </summary>
    public class DefaultAbsentAction : GenericArmAction
    {
        public DefaultAbsentAction() : base("", "Действие без описания", false, false)
        {
            Description = "Для действия не найдено описание";
        }
    }
}
