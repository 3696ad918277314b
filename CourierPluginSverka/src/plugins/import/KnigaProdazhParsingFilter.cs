namespace CourierPluginSverka.plugins.import
{
    /// <summary>
    /// Фильтр файлов диалога импорта книги продаж (NO_NDS.9): то же, что для книги покупок, по
    /// элементам КнигаПрод и КнПродСтр.
    /// </summary>
    public class KnigaProdazhParsingFilter : KnigaPokupokParsingFilter
    {
        public KnigaProdazhParsingFilter()
        {
            bookTagName = "КнигаПрод";
            lineTagName = "КнПродСтр";
            title = "Выберите файл книги продаж (NO_NDS.9):";
        }
    }
}
