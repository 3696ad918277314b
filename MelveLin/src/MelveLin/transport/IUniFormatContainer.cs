/*
 * Describes a transport container: sender and recipient abonents, the list of documents with
 * lookup by type, and the exchange and transaction types, file name, format version and package
 * description bytes.
 */
using System;
using System.Collections.Generic;

namespace MelveLin.transport
{
    /// <summary>
    /// Контракт содержимого транспортного контейнера
    /// </summary>
    public interface IUniFormatContainer
    {
        UniFormatAbonent Recipient    {get;set;}
        UniFormatAbonent Sender       {get;set;}
		
        List<IUniFormDocument> IDocs {get;}

        IUniFormDocument getDocByType(string type);

        String ExchangeType { get; set; }
        String FileName { get; set; }
        String FormatVersion { get; set; }
        Byte[] PackageDescription { get; set; }
        String TransactionType { get; set; }
    }
}
