/*
 * Handles the OKVED request document, whose single attachment is embedded in the document XML.
 * Each add or delete reloads the stored XML, appends or removes a noteFile element, and writes the
 * whole XML back to the file store under the document's id and file name.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
  [CourierDocPlugin]
  public class FSSEDOOKVEDReqDocPlugin : FSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();
      code = "ОКВЭД_Заяв";
      isEditApplicable = true;
    }

    protected override bool isAttachAvailable()
    {
      // True only while no attachment exists, so at most one file can be attached here.
      return document.getAttachments().Count == 0;
    }

    protected override bool isAttachmentDeletable(CourierAttachment att)
    {
      // всегда можно удалить, независимо от того, из базы или из файла грузится
      return true;
    }

    public override void afterAddAttachment(CourierAttachment att)
    {
      base.afterAddAttachment(att);
      // Добавляем файл в XML содержимое документа
      XmlDocument doc = new XmlDocument();
      doc.Load(new MemoryStream(document.getDocContent()));
      addAttachmentToXmlFile(att, doc);
      engine.Filestore.writeFile(document.Id, document.filename, Encoding.UTF8.GetBytes(doc.OuterXml));
    }

    public static void addAttachmentToXmlFile(CourierAttachment att, XmlDocument xml)
    {
      // Reuses the first note element and creates it only if absent, so repeated calls add
      // noteFile children under one note.
      XmlNode noteNode = XmlUtil.getFirstSubnodeByTag(xml.DocumentElement, "note");
      if (noteNode == null)
      {
        noteNode = XmlUtil.AppendNodeWithNamespace(xml.DocumentElement, "note", "");
      }
      noteNode = XmlUtil.AppendNode(noteNode, "noteFile");
      XmlUtil.AppendNode(noteNode, "content", Convert.ToBase64String(att.getFile()));
      string ext = Path.GetExtension(att.FileName);
      // GetExtension keeps the dot: "scan.pdf" gives ".pdf", stored as "pdf"; a name without
      // extension stores an empty string.
      XmlUtil.AppendNode(noteNode, "ext", ext.Length > 0 ? ext.Substring(1) : "");
      XmlUtil.AppendNode(noteNode, "mimeType", FileUtils.getMimeType(att.FileName));
      XmlUtil.AppendNode(noteNode, "size", Convert.ToString(att.Size));
      XmlUtil.AppendNode(noteNode, "name", Path.GetFileNameWithoutExtension(att.FileName));
    }

    public override void afterDeleteAttachment(CourierAttachment att)
    {
      base.afterDeleteAttachment(att);
      XmlDocument doc = new XmlDocument();
      doc.Load(new MemoryStream(document.getDocContent()));
      XmlNodeList files = doc.GetElementsByTagName("noteFile", "*");
      if (files.Count == 0) return;
      // Only the first noteFile is removed; with one attachment allowed, that is the single stored
      // file.
      XmlNode file = files[0];
      XmlNode parent = file.ParentNode;
      parent.RemoveChild(file);
      // Removes the emptied note container from the root, where addAttachmentToXmlFile creates it.
      if (!parent.HasChildNodes) doc.DocumentElement.RemoveChild(parent);
      engine.Filestore.writeFile(document.Id, document.filename, Encoding.UTF8.GetBytes(doc.OuterXml));
    }
  }
}
