/*
 * Builds an encrypted report container for the tax exchange and supplies the mail subject and
 * headers that go with it. prepareToSend fills in a default main file name and calls
 * prepareContainer. That method reads the main file from the file store, appends each document
 * signature and, if needed, an info file from generateInfoFile, then zips the list. The zip is
 * encrypted for sender and recipient and written back to the store. getTaxType is the hook
 * subclasses override; its value feeds both the info file and the X-Tax-Type header.
 * mainDocFileName, signSuffix and isInfoFileNeeded are shared state that must be set before
 * prepareToSend to affect the container.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.network;
using System.Security.Cryptography.X509Certificates;
using MelveLin.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace Courier.NET.standard_plugins.nalog_old
{
  [CourierDocPlugin]
  public class OldNalogExchangePlugin : GenericExchangeDocPlugin
  {
    //NALOG SUBJECTS PREFIXES
    public const string NALOG_SUBJECT_PREFIX = "Файл отчетности: ";
    /// <summary>
    /// Paired subject prefixes and X-Tax-Type values for the message kinds of the exchange; this
    /// class itself uses only the report-file pair, through generateMsgSubject and getTaxType.
    /// </summary>
    public const string NALOG_X_TAX_TYPE = "ОТЧЕТНОСТЬНП";
    public const string SOED_KVIT_SUBJECT_PREFIX = "Подтверждение отправки файла:";
    public const string SOED_KVIT_X_TAX_TYPE = "ПОДТВОТПРАВКИ";
    public const string SOED_UVED_SUBJECT_PREFIX = "Подтверждение отправки файла: ";
    public const string SOED_UVED_SUBJECT_PREFIX_TD = "Подтверждение отправки: ";
    public const string SOED_UVED_X_TAX_TYPE = "ПОДТВОТПРАВКИФАЙЛА";
    public const string NO_KVIT_SUBJECT_PREFIX = "Квитанция о доставке файла в ИФНС:";
    public const string NO_KVIT_X_TAX_TYPE = "ПОДТВПРИЕМА";
    public const string NO_ACCEPTED_SUBJECT_PREFIX = "Отчет принят:";
    public const string NO_REJECTED_SUBJECT_PREFIX = "Отчет НЕ принят:";
    public const string NO_ACCEPTED_SUBJECT_PREFIX1 = "Файл принят:";
    public const string NO_REJECTED_SUBJECT_PREFIX1 = "Файл НЕ принят:";
    public const string NO_PROTOCOL_X_TAX_TYPE = "ПРОТОКОЛ";
    public const string NO_PROTOCOL_UVED_SUBJECT_PREFIX = "Подтверждение о приеме протокола: ";
    public const string NO_PROTOCOL_UVED_X_TAX_TYPE = "ПОДТВПРИЕМАПРОТОКОЛА";
    public const string NO_MSG_SUBJECT_PREFIX = "Сообщение от ИФНС:";
    public const string NO_MSG_X_TAX_TYPE = "ПИСЬМОИФНС";
    public const string NO_MSG_CONF_SUBJECT_PREFIX = "Подтверждение о дате приема файла: ";
    public const string ION_SUBJECT_PREFIX = "Запрос на информационное обслуживание: ";
    public const string ION_X_TAX_TYPE = "ЗАПРОСИНФУСЛ";
    public const string NO_ION_SUBJECT_PREFIX = "Информационное обслуживание налогоплательщика:";
    public const string NO_ION_X_TAX_TYPE = "ОТВЕТИНФУСЛ";
    public const string NO_ION_UVED_SUBJECT_PREFIX = "Подтверждение о приеме ответа на запрос: ";
    public const string NO_ION_UVED_X_TAX_TYPE = "ПОДТВПРИЕМАОТВЕТАИФНС";
    public const string ZIV_SUBJECT_PREFIX = "Запрос информационной выписки о состоянии расчетов с бюджетом: ";
    public const string ZIV_X_TAX_TYPE = "ЗАЯВИНФВЫПИС";
    public const string NO_ZIV_P_SUBJECT_PREFIX = "Протокол обработки запроса:";
    public const string NO_ZIV_P_X_TAX_TYPE = "ПРОТОКОЛОБР";
    public const string NO_ZIV_IV_SUBJECT_PREFIX = "Информационная выписка:";
    public const string NO_ZIV_IV_X_TAX_TYPE = "1182034";
    public const string ZIV_IV_ACK_SUBJECT_PREFIX = "Подтверждение о приеме информационной выписки: ";
    public const string ZIV_IV_ACK_X_TAX_TYPE = "ПОДТВПРИЕМАИНФОРМАЦИОННОЙВЫПИСКИ";
    public const string NO_UU_SUBJECT_PREFIX = "Уведомление об уточнении налоговой декларации:";
    public const string NO_UU_X_TAX_TYPE = "ПРОТОКОЛЭОД";
    public const string NO_PROTOCOLNDFL_PREFIX = "Протокол 2-НДФЛ:";
    public const string NO_PROTOCOLNDFL_X_TAX_TYPE = "ПРОТОКОЛНДФЛ";

    /// <summary>
    /// prepareContainer and generateInfoFile read this name, and prepareToSend only fills it in
    /// while it is null, so call this first to put a different stored file into the container.
    /// </summary>
    public void setMainFileName(string fname)
    {
      mainDocFileName = fname;
    }

    /// <summary>
    /// Sets the text between the main file name and the signature number inside the zip; the
    /// default is .sgn.
    /// </summary>
    public void setSignSuffix(string suffix)
    {
      signSuffix = suffix;
    }

    /// <summary>
    /// The content argument is not read: the collection holds the single certificate looked up in
    /// the personal store by the current user's crypt thumbprint.
    /// </summary>
    public override X509Certificate2Collection getRecipientCerts(byte[] content)
    {
      // Encrypts for the current user's own crypt certificate, taken from the personal store.
      var legacyCert = MelveLin.util.CryptUtils.getCertFromStore(engine.User.getCryptCert().Thumbprint, StoreName.My, StoreLocation.CurrentUser);
      return new X509Certificate2Collection(legacyCert);
    }

    public override bool prepareToSend(X509Certificate2Collection rcptCerts)
    {
      // Callers can set a different main file name beforehand; otherwise the document file name is
      // used.
      if (mainDocFileName == null)
        mainDocFileName = document.filename; // default

      //создаем контейнер и шифруем его
      var content = prepareContainer();

      // This check runs after the container has been zipped in memory, so a recipient without
      // crypt certificates fails before anything is written to the store.
      var certificates = ((CourierDocument)getDocument()).getRecipient().getCertificatesForCrypting();
      if (certificates.Count == 0)
        throw new Exception("Не найдено ни одного действующего сертификата шифрования для получателя!");
      // Only the first crypt certificate of the recipient is used.
      string rcptThumbprint = certificates[0].Thumbprint;

      CourierCert senderCert = engine.User.getCryptCert();
      if (senderCert == null)
      {
        throw new Exception("Для текущего пользователя-отправителя не задано ни одного актуального сертификата для шифрования.\r\n"
          + "Нажмите на кнопку \"Настройки\", потом пункт \"Мои данные (пользователь)\" и добавьте флаг шифрования соответствующему сертификату "
          + "с помощью правой клавиши мыши.");
      }

      // The zip is encrypted with the sender's and recipient's thumbprints and stored beside the
      // document as name.zip.
      byte[] cCont=MelveLin.util.CryptUtilsLegacy.getInstance().cryptFile(content, senderCert.Thumbprint, rcptThumbprint);

      // The history entry is added only after the encrypted zip has been written; a failed write
      // leaves no entry.
      fileStore.writeFile(document.Id, document.filename + ".zip", cCont);
      document.addDocHistoryItem("INFO", "CRYPT", "Документ подготовлен к отправке");
      return true;
    }

    protected virtual string getTaxType()
    {
      return NALOG_X_TAX_TYPE;
    }

    /// <summary>
    /// With sender code 7701 and recipient code 7702, the content starts ИдПол:7702, then
    /// ИдОтпр:7701, then ТипИнфо: with the value of getTaxType. With a main file of report.xml, the
    /// entry is named report.xml.info.
    /// </summary>
    protected virtual MemoryFile generateInfoFile()
    {
      CourierDocument doc = (CourierDocument) getDocument();

      // Lines are separated with CRLF and encoded in windows-1251.
      string content = "ИдПол:" + doc.getRecipient().code + "\r\nИдОтпр:" + doc.getSender().code + "\r\nТипИнфо:" +
        getTaxType() + "\r\nВерсПрог:" + GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;

      RennefenLogger.info("Добавлен info-файл " + mainDocFileName + ".info");
      return new MemoryFile(mainDocFileName + ".info", Encoding.GetEncoding("windows-1251").GetBytes(content));
    }

    /// <summary>
    /// The main file is read under mainDocFileName rather than document.filename, so
    /// mainDocFileName must already be set when this runs, as prepareToSend ensures. It is added
    /// first, before the signatures and the info file.
    /// </summary>
    protected virtual byte[] prepareContainer()
    {
      var doc = ((CourierDocument)getDocument());

      List<MemoryFile> l = new List<MemoryFile>();

      byte[] b = fileStore.readFile(doc.Id, mainDocFileName, true);
      l.Add(new MemoryFile(mainDocFileName, b));
      RennefenLogger.info("Добавлен файл " + mainDocFileName);

      List<CourierSignature> signs = doc.getSignatures(false, false);

      // Signatures are numbered from 1 in list order, e.g. report.xml.sgn1, report.xml.sgn2.
      int j = 1;
      foreach (CourierSignature s in signs)
      {
        l.Add(new MemoryFile(mainDocFileName + signSuffix + j.ToString(), s.File));
        RennefenLogger.info("Добавлена ЭП " + mainDocFileName + signSuffix + j.ToString());
        j++;
      }

      // The info file is skipped when the subclass returns no tax type.
      if (isInfoFileNeeded && !string.IsNullOrEmpty(getTaxType()))
        l.Add(generateInfoFile());

      // Compression level 9.
      return ZipUtils.zipToMemory(l, 9);
    }

    /// <summary>
    /// The subject uses document.filename even when a different main file name was set.
    /// </summary>
    public override string generateMsgSubject()
    {
      return NALOG_SUBJECT_PREFIX + document.filename;
    }

    protected bool isConfirmationNeeded = false;
    protected string mainDocFileName = null;
    protected string signSuffix = ".sgn";
    /// <summary>
    /// Subclasses can clear this to leave the info file out of the zip even when they return a tax
    /// type.
    /// </summary>
    protected bool isInfoFileNeeded = true;
    /// <summary>
    /// Taken from the engine when the plugin is constructed and shared by prepareToSend and
    /// prepareContainer for reads and writes.
    /// </summary>
    protected ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();

    /// <summary>
    /// Extends the base header list. For example, a recipient of type СОЭД gets the encoded fixed
    /// receiver name, while any other type gets its own code as it is.
    /// </summary>
    public override List<string> generateHeaders()
    {
      List<string> res = base.generateHeaders();
      res.Add("X-Tax-System: Courier.NET " + GenericArmEngine.ProductVersion);
      if (string.IsNullOrEmpty(getTaxType()))
      {
        // An empty tax type still sends the header with a blank value.
        res.Add("X-Tax-Type: ");
      }
      else
      {
        // Only the tax type and the fixed receiver name pass through encodeHeaderValue; the sender
        // and recipient codes are added as they are.
        res.Add("X-Tax-Type: " + SimpleSMTPMessage.encodeHeaderValue(getTaxType()));
      }
      res.Add("X-Tax-Sender: " + document.getSender().code);
      CourierAbonent recipient = document.getRecipient();
      // The exchange-server recipient type gets an encoded fixed name instead of its code.
      string receiver = recipient.type.Equals("СОЭД") ? SimpleSMTPMessage.encodeHeaderValue("СЕРВЕРОБМЕНА") : recipient.code;
      res.Add("X-Tax-Receiver: " + receiver);

      return res;
    }
  }
}
