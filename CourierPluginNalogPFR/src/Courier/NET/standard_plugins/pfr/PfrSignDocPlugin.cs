/*
 * Sign plugin for "СведенияПФР" documents that extends default signing. Besides the main file,
 * signAdditionalFiles signs every attachment separately under its own Id. Before the main document
 * is signed, a file named opissved.xml gets its датаВремяОтправки element set to the current local
 * time. That time is copied into the DOC_SIGN_DATE header, and the rewritten XML is saved back to
 * the file store in code page 1251.
 */
using System;
using System.IO;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace Courier.NET.standard_plugins.pfr
{
  [CourierDocPlugin]
  public class PfrSignDocPlugin : DefaultSignDocPlugin
  {
    protected override void init()
    {
      docType = "СведенияПФР";
      permittedSignFlags = 1;
    }

    protected override void signAdditionalFiles(CourierCert courierCert, System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
    {
      var attachments = document.getAttachments();

      // Each attachment's content is read and signed on its own, with the attachment Id passed to
      // signFile together with both certificate objects.
      foreach (CourierAttachment a in attachments)
      {
        var content = a.getFile();
        signFile(courierCert, cert, content, a.Id);
      }
    }

    protected override string getNoFLKWarningMsg()
    {
      return "Пачка '" + document.description + "', по всей видимости, не прошла ФЛК и имеет ошибки. Вы действительно хотите её подписать?";
    }

    protected override void beforeDocSigning()
    {
      //обновляем дату-время отправки в описании сведений
      try
      {
        if (document.filename == "opissved.xml")
        {
          var doc = new XmlDocument();
          doc.Load(new MemoryStream(document.getDocContent()));
          // Only the first датаВремяОтправки element is changed. If there is none, n is null, the
          // assignment throws, and the catch rewraps the error with its own message.
          var n = doc.GetElementsByTagName("датаВремяОтправки")[0];
          n.InnerText = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now);

          document.headers["DOC_SIGN_DATE"] = n.InnerText;

          var store = CourierEngine.Instance.getFileStore();
          store.writeFile(document.Id, document.filename, System.Text.Encoding.GetEncoding(1251).GetBytes(XmlUtil.getXmlString(doc, System.Text.Encoding.GetEncoding(1251), true)));
        }
      }
      catch (Exception e)
      {
        throw new Exception("Не удалось обновить значение тэга датаВремяОтправки в описании сведений!", e);
      }
    }

    public override bool sign(CourierCert courierCert)
    {
      return base.sign(courierCert);
    }
  }
}
