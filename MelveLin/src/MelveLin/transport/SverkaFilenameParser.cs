using CourierPluginNalogPFR.standard_plugins.nalog534;
namespace MelveLin.transport
{
    /// <summary>
    /// Парсер имен файлов, соответствующих спецификации 2.0 (SPEC-2.0), 
    /// в которых нет логического имени файла
    /// </summary>
    public class SverkaFilenameParser : Filename534Parser
    {

        /// <summary>
        /// Конструктор, позволяющий разобрать имя файла сразу
        /// </summary>
        /// <param name="filename">полное имя файла</param>
        public SverkaFilenameParser(string filename)
        {
            // Parsing happens in the constructor, so a malformed name fails at construction and
            // the object is never half-built.
            parse(filename);
        }

        public SverkaFilenameParser(): base()
        {
        }
        /// <summary>
        /// Возвращает признак (префикс в файле) протокола обмена, частью которого является данный файл, для файлов транспортировки сверки по контрагенту
        /// </summary>
        /// <returns></returns>
        protected override string getPrefix()
        {
            // This must match ATT_NAME_PREFIX. The two are written separately, so a change to one
            // has to be made in the other too.
            return "SVERKA";
        }
    }
}
