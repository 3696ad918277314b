using System;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Парсинг имени файла для формата 5.34
    /// Формат имени фйла: [prefix]_[from]_[to]_[guid]_[direction]_[transaction]_[document].xml.zip
    /// </summary>
    public class Filename534Parser
    {
        public string Filename { get; set; }

        public string SenderId { get; set; }

        public string RecipientId { get; set; }

        public string Guid { get; set; }

        public string ExchangeTypeCode { get; set; }

        public string TransactionTypeCode { get; set; }

        public string DocTypeCode { get; set; }

        // Инициализация класса без разбора файла - в этом случае парсинг нужно вызывать вручную parse($filename)
        public Filename534Parser()
        {
        }

        // Инициализация класса с разбором файла - в этом случае парсинг не нужно вызывать вручную parse($filename)
        public Filename534Parser(string filename)
        {
            parse(filename);
        }
        
        /// <summary>
        /// Префикс имени файла протокола обмена (FNS для 534-го приказа)
        /// </summary>
        protected virtual string getPrefix()
        {
            return "FNS";
        }

        public virtual void parse(string filename)
        {
            // An underscore inside any part shifts the count, so such names are rejected rather
            // than misassigned. A null filename throws here before any check.
            string[] parts = filename.Split('_');
            if (parts.Length != 7)
            {
                throw new System.Exception("Имя файла " + filename + " некорректно (по количеству частей)");
            }

            // The comparison is case-sensitive, so "fns" is rejected.
            if (parts[0] != getPrefix())
            {
                throw new System.Exception("Префикс имени файла не равен " + getPrefix());
            }

            // Properties are assigned only after both checks pass, so a rejected name leaves
            // values from an earlier parse untouched.
            Filename = filename;
            SenderId = parts[1];
            RecipientId = parts[2];
            Guid = parts[3];
            ExchangeTypeCode = parts[4];
            TransactionTypeCode = parts[5];
            DocTypeCode = parts[6];

            if (DocTypeCode.EndsWith(".zip"))
            {
                // Only the trailing archive extension is cut, so a last part "01.xml.zip" leaves
                // "01.xml" in DocTypeCode.
                DocTypeCode = DocTypeCode.Substring(0, DocTypeCode.LastIndexOf(".zip"));
            }
        }
    }
}
