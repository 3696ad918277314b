/*
 * Base plugin for FSS exchange documents. checkSOAPSignaturesStatic accepts a message when any
 * correct signature's certificate is among the local mail server's active certificates with FSS
 * rights. When the incoming container is missing from the file store, loadIncomingContainerFile
 * can queue the message for fresh receipt through addToPending and abort with an exception.
 * performCryptDoc records the pre-signing status in the document XML before the base signing runs.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_actions;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  /// <summary>
  /// Базовый плагин для всех документов обмена с фондом
  /// </summary>
  public class FSSSOAPDocPlugin : DefaultDocumentPlugin
  {
    /// <summary>
    /// Проверяет, есть ли подписи, проставленные рег.номером ФСС
    /// </summary>
    public static bool checkSOAPSignaturesStatic(List<SignedXmlCryptUtil.XmlSignatureData> signatures)
    {
      // Stays false for an empty list; the loop continues after a match, so every signature is
      // still logged.
      var result = false;

      // спискок разрешенных сертификатов ФСС
      var organization = CourierEngine.Instance.LocalOrganization;
      var mailServer = organization.getMailServer();
      // A certificate is allowed when its SignRights shares at least one bit with the FSS services
      // flags; thumbprints are then compared case-insensitively.
      var allowedCerts = mailServer.getActiveCertificates().Where(c => (c.SignRights & SignFSSDocPlugin.FSSNEW_SERVICES_ALL_FLAGS) > 0);

      foreach (var sign in signatures)
      {
        RennefenLogger.info(SignedXmlCryptUtil.verboseSignatureData(sign));

        if (sign.IsCorrect && allowedCerts.FirstOrDefault(c => c.Thumbprint.Equals(sign.cert.Thumbprint, StringComparison.OrdinalIgnoreCase)) != null)
        {
          result = true;
        }
      }

      return result;
    }

    /// <summary>
    /// Проверяет, есть ли подписи, проставленные на СЭДО-е
    /// </summary>
    protected bool checkSOAPSignatures(List<SignedXmlCryptUtil.XmlSignatureData> signatures)
    {
      return checkSOAPSignaturesStatic(signatures);
    }

    protected override byte[] loadIncomingContainerFile(ref string zipname)
    {
      // The container is looked up under the document's own file name, which is also handed back
      // to the caller through zipname.
      zipname = document.filename;
      RennefenLogger.info("Ищем контейнер " + zipname);

      var data = engine.Filestore.readFile(document.Id, zipname, false);
      if (data == null)
      {
        // Declining returns null to the caller. Confirming queues the message and throws, so
        // processing stops before the caller gets any data.
        var confirm = CourierGUI.Instance.showWarningDlgYesNo("Не удалось найти исходный файл для обработки. Скорее всего, имелись проблемы при его получении.\r\nДобавить его в список на повторное получение? (Данная операция будет прервана, далее необходимо будет произвести обмен с СЭДО)");
        if (confirm)
        {
          addToPending();
          throw new Exception("Переобработка приостановлена (это ШТАТНАЯ ошибка). Теперь произведите обмен с СЭДО!");
        }
      }

      return data;
    }

    /// <summary>
    /// Добавить входящий документ в список документов-на-переполучение
    /// </summary>
    private void addToPending()
    {
      var organization = CourierEngine.Instance.LocalOrganization;

      var pendingFilepath = Path.Combine(FSSEDOExchangeAction.getPendingMsgsListDir(), FSSEDOExchangeAction.getPendingRcvMsgsListFileName(organization));
      FSSMailListInfo pendingRcvMsgs = FSSEDOExchangeAction.readPendingRcvMsgsList(pendingFilepath);

      // createDate must have a value; it is used when the MessageDate header doesn't parse in the
      // exact format dd.MM.yyyy HH:mm:ss.
      var sendDate = document.createDate.Value;
      var us = CultureInfo.GetCultureInfo("en-US");
      if (DateTime.TryParseExact(document.getHeader("MessageDate"), "dd.MM.yyyy HH:mm:ss", us, DateTimeStyles.None, out var parsedSendDate))
      {
        sendDate = parsedSendDate;
      }
      // срок действия бесконечный
      var expireDate = DateTime.Now.AddYears(100);
      if (DateTime.TryParseExact(document.getHeader("ExpiryDate"), "dd.MM.yyyy HH:mm:ss", us, DateTimeStyles.None, out var parsedExpireDate))
      {
        expireDate = parsedExpireDate;
      }

      // The entry is built from the document's headers; ConfirmNeeded counts as true in any letter
      // case.
      pendingRcvMsgs.msgList.Add(new FSSMailListInfo.FSSMailInfo()
      {
        recipientId = organization.code,
        uuid = document.getHeader("Uuid"),
        interactionType = document.getHeader("InteractionType"),
        messageType = document.getHeader("MessageType"),
        isConfirmNeeded = document.getHeader("ConfirmNeeded").ToLower() == "true",
        subAbonentId = "",
        ExpireDate = expireDate,
        messageDate = sendDate
      });

      FSSEDOExchangeAction.savePendingRcvMsgsList(pendingRcvMsgs, organization);
    }

    protected override bool performCryptDoc()
    {
      // Only CHECKED or DRAFT documents get the header. For example, state CHECKED with extState X
      // is stored as "CHECKED X", and a blank extState leaves only the state.
      if (document.state == "CHECKED" || document.state == "DRAFT")
      {
        var parState = document.state;
        if (!string.IsNullOrWhiteSpace(document.extState)) parState += " " + document.extState;
        
        XmlNode node = document.getDocumentXmlNode();
        document.addXmlDocHeader(node, "СтатусДоПодп", parState, false);
        // The changed XML is saved into the document content before the base signing step is
        // called.
        document.updateDocContentXML(node.OwnerDocument);
      }

      return base.performCryptDoc();
    }
  }
}
