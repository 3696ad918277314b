using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин справочника (действие REFERENCE &lt;категория&gt;): открывает форму справочника категории,
    /// подсвечивает записи, проверяет новые записи и добавляет свои кнопки на панель формы.
    /// </summary>
    public class ReferencePluginBase : IActionPlugin
    {
        /// <summary>
        /// Открытая форма справочника
        /// </summary>
        public ReferenceForm form;

        /// <summary>
        /// Дополнительные кнопки панели формы
        /// </summary>
        public List<ReferenceToolbarButton> CustomButtons = new List<ReferenceToolbarButton>();

        public virtual bool execute(GenericArmEngine engine, string parameter)
        {
            using (form = new ReferenceForm())
            {
                form.Engine = engine as Courier.NET.engine.CourierEngine;
                form.CategoryName = parameter;
                form.Plugin = this;
                form.showViewDialog();
            }
            form = null;
            return false;
        }

        /// <summary>
        /// Цвет/шрифт строки записи в списке
        /// </summary>
        public virtual void highlightItem(ListViewItem item, CourierRefEntry entry)
        {
        }

        /// <summary>
        /// Дополнительная проверка записи перед сохранением
        /// </summary>
        public virtual bool customCheckEntry(CourierRefEntry entry, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }
    }
}
