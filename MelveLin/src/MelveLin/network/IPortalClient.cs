/*
 * Contract for exchanging messages with a portal over HTTP. It covers posting content, fetching a
 * message by id from a start position, marking a message read, listing messages, and reading the
 * message count and total size.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MelveLin.network
{
    /// <summary>
    /// Контракт получения/отправки данных по HTTP-протоколу
    /// </summary>
    public interface IPortalClient
    {
        XmlDocument PostMessage(String filename, String ExchangeId, String mailTo, Byte[] content, out String warningMsg, Int32 sentBytesCount = 0, String subject = "", String ExtraHeaders = "");
        
        Byte[] getMessage(String id, String filename, Int32 startPos = 0);
        
        XmlDocument MarkMessageRead(String id, String filename);
        
        List<HttpMsgInfo> GetMessageList(bool isQuickCheck = false);
        
        void GetMessageStat(out Int32 count, out Int64 size);
    }
}
