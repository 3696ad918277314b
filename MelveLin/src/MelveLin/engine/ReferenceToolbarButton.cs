using System;

namespace MelveLin.engine
{
    /// <summary>
    /// Дополнительная кнопка панели формы справочника, заданная плагином справочника
    /// </summary>
    public class ReferenceToolbarButton
    {
        public string Title { get; set; }
        public string iconName { get; set; }
        public Action ButtonAction { get; set; }
    }
}
