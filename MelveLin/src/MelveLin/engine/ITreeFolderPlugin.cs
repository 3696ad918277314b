namespace MelveLin.engine
{
    /// <summary>
    /// Интерфейс нагрузки информации для дерева папок
    /// </summary>
    public interface ITreeFolderPlugin
    {
        /// <summary>
        /// Движек
        /// </summary>
        GenericArmEngine engine { get; set; }

        /// <summary>
        /// Инициализация
        /// </summary>
        void init();

        /// <summary>
        /// Видимость в текущем режиме АРМа(Статическая доставка, Статическаяприем и т.п.) 
        /// </summary>
        /// <returns></returns>
        bool isVisibleInCurrentMode(); 
    }
}
