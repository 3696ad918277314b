namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин автоматического выполнения (импорт, подпись, шифрование, обмен по расписанию)
    /// </summary>
    public interface IAutoScriptPlugin
    {
        bool IsImportActive { get; set; }
        bool IsSignActive { get; set; }
        bool IsEncryptActive { get; set; }
        bool IsExchangeActive { get; set; }
        string ImportFolder { get; set; }
        bool IsImportFromSubfolders { get; set; }

        /// <summary>
        /// Текущие настройки в читаемом виде
        /// </summary>
        string verboseSettings();
    }
}
