/*
 * Splits container names with the "STAT" prefix into sender, recipient, GUID, exchange code and
 * transaction code, and takes an optional seventh part as the document type code.
 */
using System;
using System.IO;
using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace MelveLin.transport
{
    /// <summary>
    /// Имя транспортного контейнера Росстата: STAT_[отправитель]_[получатель]_[GUID]_[тип обмена]_[тип транзакции].zip
    /// </summary>
    public class RSFilenameParser : Filename534Parser
    {
        public RSFilenameParser() : base()
        {
        }

        public RSFilenameParser(string filename)
        {
            parse(filename);
        }

        protected override string getPrefix()
        {
            return "STAT";
        }

        public override void parse(string filename)
        {
            string name = Path.GetFileName(filename);
            // Example: "STAT_A_B_G_01_02.zip" loses ".zip" (matched in any case) and splits into
            // six parts. Fewer than six parts throws, and parts after the seventh are ignored.
            if (name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);
            string[] parts = name.Split('_');
            if (parts.Length < 6)
                throw new Exception("Имя файла " + filename + " некорректно (по количеству частей)");
            // The prefix comparison is case-sensitive.
            if (parts[0] != getPrefix())
                throw new Exception("Префикс имени файла не равен " + getPrefix());

            // Filename keeps the argument as passed, directory included.
            Filename = filename;
            SenderId = parts[1];
            RecipientId = parts[2];
            Guid = parts[3];
            ExchangeTypeCode = parts[4];
            TransactionTypeCode = parts[5];
            DocTypeCode = parts.Length > 6 ? parts[6] : "";
        }
    }
}
