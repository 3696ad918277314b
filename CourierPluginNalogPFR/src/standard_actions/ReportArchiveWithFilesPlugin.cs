/*
 * Exports the selected documents into a chosen folder, together with an HTML table of contents
 * built from a template. createReport collects the export options, the target folder and, for
 * several documents, an optional subfolder. saveArchive then goes through the documents and, when
 * asked, through each original document's whole chain. For every document it adds an HTML section
 * and calls saveDocument, which writes the content or print form, signatures and attachments and
 * returns the matching HTML fragment. savedDocs persists across calls on the same plugin instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.DB;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.GUI.FormDocument;

namespace CourierPluginNalogPFR.standard_actions
{
  [PluginAttribute]
  public class ReportArchiveWithFilesPlugin : IActionPluginExt
  {
    /// <summary>
    /// Available only once an engine and a local organisation exist, in corporate or developer
    /// mode, and only for organisations of type "НП".
    /// </summary>
    public bool isAvailableInCurrentMode()
    {
      CourierEngine engine = CourierEngine.Instance;
      if (engine == null || engine.LocalOrganization == null) return false;
      return (CourierEngine.CorporateMode || GenericArmEngine.devMode) && engine.LocalOrganization.type == "НП";
    
    }

    public bool execute(GenericArmEngine engine, string parameter)
    {
      try
      {
      }
      finally
      {
        // Puts the working directory back to the application folder before the export starts.
        if (Environment.CurrentDirectory != Application.StartupPath)
          Environment.CurrentDirectory = Application.StartupPath;
      }
      return createReport();
    }

    private bool createReport()
    {
      CourierGUI gui = CourierGUI.Instance;
      List<IGenericArmDocument> genArmDocs = gui.getSelectedDocs();
      // With nothing selected, the export ends without showing any dialog.
      if (genArmDocs.Count == 0)
        return false;

      using (ArchiveReportParamsForm frm = new ArchiveReportParamsForm())
      {
        if (frm.ShowDialog() != DialogResult.OK)
          return false;

        FolderBrowserDialog fbDlg = new FolderBrowserDialog() { Description = "Выберите каталог для сохранения" };

        using (FolderBrowserDialog folderDlg = fbDlg)
        {
          if (folderDlg.ShowDialog() != DialogResult.OK)
            return false;

          string saveDir = folderDlg.SelectedPath;

          int docCnt = gui.getSelectedDocs().Count;

          // A subfolder is offered only for multiple documents. Its default name is the current
          // list description plus a timestamp, with the leading "ПАПКА " (6 characters) cut off
          // and quotes, ?, ! and * removed.
          if (docCnt > 1) //сохраните в папку
          {
            CourierNETMainForm form_tree = GenericArmGUI.mainForm as CourierNETMainForm;

            bool nepustoGood = false;

            string nameSubdir = form_tree.getCurrentDocListDescription() + " от " + DateTime.Now.ToString("yyyy-MM-dd HHmmss");
            if (nameSubdir.StartsWith("ПАПКА ")) nameSubdir = nameSubdir.Substring(6);
            nameSubdir = nameSubdir.Replace("\"", "").Replace("?", "").Replace("!", "").Replace("*", "");

            // Keeps prompting until a directory can be created. An empty answer means the selected
            // folder itself, which already exists, so that ends the loop.
            do
            {
              saveDir = folderDlg.SelectedPath;

              nameSubdir = CourierGUI.getSimpleTextInputFromUser("Введите имя папки",
                null,
                200,
                false,
                nameSubdir,
                "Оставьте поле пустым, если не хотите создавать подкаталог"
                );

              if (false == string.IsNullOrEmpty(nameSubdir))
                saveDir = folderDlg.SelectedPath + "\\" + nameSubdir;

              try
              {
                Directory.CreateDirectory(saveDir);
                nepustoGood = true;
              }
              catch (Exception ex)
              {
                gui.showErrorMessage("Ошибка при создании подпапки (возможно, наличие недопустимых символов, слишком длинный путь или недостаток прав на создание папки):\r\n" + ex.Message + "\r\nПопробуйте еще раз");
                // The same characters are stripped from the user's entry before the next prompt
                // offers it again.
                nameSubdir = nameSubdir.Replace("\"", "").Replace("?", "").Replace("!", "").Replace("*", "");
              }

            } while (!nepustoGood);
          }

          string htmlReportName = "ArchiveReport" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".html";

          // The report path is the directory joined with "/". saveArchive later takes the
          // directory back from this path.
          saveArchive(saveDir + "/" + htmlReportName, frm);
        }
      }
      return true;
    }

    private HashSet<int> savedDocs = new HashSet<int>();

    private void saveArchive(string htmlReportName, ArchiveReportParamsForm frm)
    {
      // Plain prefix check against the application folder; the export is rejected before anything
      // is written.
      if (htmlReportName.StartsWith(Application.StartupPath))
      {
        throw new Exception("Во избежание порчи данных или ПО запрещается сохранять файлы внутрь рабочего каталога и подкаталогов!");
      }
      List<IGenericArmDocument> allDocs = CourierGUI.Instance.getSelectedDocs();
      string saveDir = Path.GetDirectoryName(htmlReportName);
      StringBuilder sb = new StringBuilder();

      // resizeIframe is called by the iframes that saveDocument emits when embedding print forms.
      sb.AppendLine(
@"<script>
  function resizeIframe(obj) {
    obj.style.height = obj.contentWindow.document.body.scrollHeight + 'px';
  }
</script>");
      GenericVerboseDocStatePlugin statePlugin = new GenericVerboseDocStatePlugin();
      GenericVerboseExtDocStatePlugin extStatePlugin = new GenericVerboseExtDocStatePlugin();
      statePlugin.init();

      try
      {
        int ctr = 0;
        foreach (IGenericArmDocument genArmDoc in allDocs)
        {
          GenericArmGUI.showProgressForm("Сохраняем " + genArmDoc.filename, (100 * ctr) / allDocs.Count);

          sb.AppendLine(string.Format("<div class='chaindiv'><h2>{0}</h2>", genArmDoc.filename));
          // The chain's original document supplies the ДО id and the subfolder name; it is the
          // document itself when relatedOriginalDocId equals its own id.
          CourierDocument genArmDocBase = genArmDoc.relatedOriginalDocId == genArmDoc.Id
            ? (CourierDocument) genArmDoc
            :
              CourierDocument.getById<CourierDocument>(genArmDoc.relatedOriginalDocId.Value);

          string state = (statePlugin.formatLine(genArmDoc.state, genArmDoc) + " " +
                          extStatePlugin.formatLine(genArmDoc.state, genArmDoc)).Trim();

          sb.AppendLine(String.Format(@"<h5><b>Ид-р ДО:</b> {0}<br/> <b>Имя контейнера:</b> {1}<br/> <b>Статус:</b> {2}</h5>",
            genArmDocBase.GUID, (genArmDoc as CourierDocument).getHeader("MailAttachmentName"), state));

          //подготовим подкаталог
          string realSubDir = frm.CreateSubfoldersBox.Checked
            ? Path.GetFileNameWithoutExtension(genArmDocBase.filename)
            : "";

          // Truncation keeps subfolder names within 32 characters. Longer names are first saved
          // into a "tmp" folder and moved to their final name after the document is done.
          if (frm.ShortSubdirsCheckbox.Checked)
            realSubDir = TextUtils.truncateFileName(realSubDir, 32);

          string currentDocSaveToDir = string.IsNullOrWhiteSpace(realSubDir) ? saveDir : saveDir + "\\" + realSubDir;

          //сохранения измененные файлы в специальный каталог-приемник с понятным названием:
          string tmpBadExportDir = string.IsNullOrWhiteSpace(realSubDir) ? saveDir : saveDir + "\\" + (realSubDir.Length > 32 ? "tmp" : realSubDir);

          // The whole chain is exported only when the selected document is the chain original:
          // every document whose original id matches, in DOC_ID order. Progress for item ctr2 of
          // the chain adds that fraction to ctr, e.g. ctr=1, ctr2=2 of 4, 3 documents gives
          // (1+0.5)/3 = 50%.
          if (frm.SaveAllChainBox.Checked && genArmDoc.Id == genArmDoc.relatedOriginalDocId)
          {
            List<CourierDocument> linkedDocs = CourierDocument.getAll<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1",
              "DOC_ID", genArmDoc.relatedOriginalDocId);
            int ctr2 = 0;
            foreach (CourierDocument linkedDoc in linkedDocs)
            {
              GenericArmGUI.showProgressForm("Сохраняем " + linkedDoc.filename,
                (int) (100*((ctr + 1.0*ctr2/linkedDocs.Count)/allDocs.Count)));

              sb.AppendLine(saveDocument(linkedDoc, tmpBadExportDir, realSubDir, frm));
              ctr2++;
            }
          }
          else
          {
            // Outside the chain case, the subfolder is named after the selected document rather
            // than the chain original, and every path is recomputed.
            realSubDir = frm.CreateSubfoldersBox.Checked ? Path.GetFileNameWithoutExtension(genArmDoc.filename) : "";
            currentDocSaveToDir = saveDir;
            if (frm.CreateSubfoldersBox.Checked)
            {
              if (frm.ShortSubdirsCheckbox.Checked)
                realSubDir = TextUtils.truncateFileName(realSubDir, 32);
              currentDocSaveToDir = saveDir + "\\" + realSubDir;
            }
            tmpBadExportDir = string.IsNullOrWhiteSpace(realSubDir) ? saveDir : saveDir + "\\" + (realSubDir.Length > 32 ? "tmp" : realSubDir);

            sb.AppendLine(saveDocument((CourierDocument) genArmDoc, tmpBadExportDir, realSubDir, frm));
          }

          // When files were staged in "tmp", they are merged into an existing target folder,
          // replacing files of the same name, and "tmp" is deleted; otherwise the whole folder is
          // renamed.
          if (!tmpBadExportDir.Equals(currentDocSaveToDir, StringComparison.OrdinalIgnoreCase))
          {
            if (Directory.Exists(currentDocSaveToDir))
            {
              foreach (string tmpFile in Directory.GetFiles(tmpBadExportDir))
              {
                string destFile = Path.Combine(currentDocSaveToDir, Path.GetFileName(tmpFile));
                if (File.Exists(destFile)) File.Delete(destFile);
                File.Move(tmpFile, destFile);
              }
              Directory.Delete(tmpBadExportDir, true);
            }
            else
              Directory.Move(tmpBadExportDir, currentDocSaveToDir);
          }

          sb.AppendLine("</div>");

          ctr++;

        }

        GenericArmGUI.showProgressForm("Сохраняем оглавление...", -1);

        // The template is read and written in Windows-1251, and all document sections replace its
        // ITEMS placeholder.
        string txt = File.ReadAllText(Application.StartupPath + "/html/ArchiveReport.htm", Encoding.GetEncoding(1251));

        string html = txt.Replace("<!-- ITEMS -->", sb.ToString());

        if (frm.SaveTOCBox.Checked)
        {
          RennefenLogger.infoDevMode("Выгружаем оглавление: " + htmlReportName);
          File.WriteAllText(htmlReportName, html, Encoding.GetEncoding(1251));
        }
      }
      finally
      {
        // Runs even when an export step throws, so the progress form never stays open.
        GenericArmGUI.hideProgressForm();
      }

      if (frm.SaveTOCBox.Checked)
      {
        htmlReportName = htmlReportName.Replace("/", "\\").Replace("\\\\", "\\");
        GenericArmEngine.viewInShell("file://" + htmlReportName, false);
      }
      else
      {
        CourierGUI.Instance.showMessage("Архив успешно выгружен!");
      }
    }

    /// <summary>
    /// Resolves the combined path and requires it to stay under dir; otherwise it throws. E.g. dir
    /// "C:\out" with "..\x" resolves to "C:\x" and is rejected. The unresolved combined path is
    /// returned.
    /// </summary>
    private static string getPathInsideDir(string dir, string fileName)
    {
      string combined = dir + Path.DirectorySeparatorChar + fileName;
      string baseDir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string fullPath = Path.GetFullPath(combined);
      if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
        throw new Exception("Имя файла " + fileName + " указывает за пределы каталога выгрузки");
      return combined;
    }

    public string saveDocument(CourierDocument document, string savedir, string realSubDir, ArchiveReportParamsForm frm)
    {
      // An empty subfolder becomes ".\" so the HTML links stay relative to the report file.
      if (String.IsNullOrEmpty(realSubDir)) realSubDir = ".\\";

      StringBuilder sb = new StringBuilder();

      bool firstTime = savedDocs.Add(document.Id);

      Directory.CreateDirectory(savedir);
      try
      {
        string docFileName = getPathInsideDir(savedir, document.filename);

        sb.AppendLine(String.Format(@"<div class='docdiv'><h3>{0}</h3>", document.description));

        DefaultEditDocPlugin plugin =
          CourierEngine.Instance.PluginsManager.getEditDocPlugin(document) as DefaultEditDocPlugin;

        DefaultDocumentPlugin docPlugin = CourierEngine.Instance.PluginsManager.getDocPlugin(document) as DefaultDocumentPlugin;
     
        RennefenLogger.infoDevMode(String.Format("Выгружаем файл {0}", document.filename));
        GenericArmGUI.showSubProgress("Выгрузка " + document.filename);

        // Because of the short-circuit, a print form is generated only when print forms are
        // requested. When one is generated, the raw content is not written; otherwise the raw
        // bytes are saved.
        if (frm.SavePrintFormsBox.Checked && plugin.generateHtmlIfPossible(docFileName + ".html"))
        {
          if (frm.useIframeBox.Checked)
          {
            sb.AppendLine(string.Format(
              "<iframe src=\"{0}\" frameborder=\"0\" scrolling=\"no\" width=\"100%\" onload=\"resizeIframe(this)\"></iframe><br/>",
              realSubDir + "/" + document.filename + ".html"));
          }
          else
          {
            sb.AppendLine(string.Format("<h3><a href='{0}'>{1} (ПЕЧАТНАЯ ФОРМА)</a></h3>",
              realSubDir + "/" + document.filename + ".html", document.filename));
          }
        }
        else
        {
          byte[] bytes = document.getDocContent();

          File.WriteAllBytes(docFileName, bytes);

          sb.AppendLine(string.Format("<h3><a href='{0}'>{1}</a></h3>",
            realSubDir + "/" + document.filename, document.filename));
        }


        // Signatures are numbered from 1 per document, e.g. "doc.xml.sign1" and "doc.xml.sign2".
        if (frm.SaveSignaturesBox.Checked)
        {
          List<CourierSignature> sigs = document.getSignatures(false, false);
          int i = 1;
          foreach (CourierSignature sig in sigs)
          {
            File.WriteAllBytes(docFileName + ".sign" + i, sig.File);
            sb.AppendLine(string.Format("<a href='{0}'>{1}</a> ",
              realSubDir + "/" + document.filename + ".sign" + i, "ЭП " + sig.FIO));
            i++;
          }
        }

        if (frm.SaveAttachmentsBox.Checked)
        {
          List<CourierAttachment> atts = document.getAttachments();
          foreach (CourierAttachment att in atts)
          {
            GenericArmGUI.showSubProgress("Выгрузка вложения " + att.FileName);

            // With original names chosen, the doc plugin supplies the name; either name must stay
            // inside savedir.
            string attachFileName = getPathInsideDir(savedir,
                                    (frm.OrigAttNamesBox.Checked ? docPlugin.getAttOrigFilename(att) : att.FileName));

              RennefenLogger.infoDevMode(String.Format("Выгружаем файл {0}", attachFileName));

              // Unlike the document itself, an attachment gets its raw file written even when a
              // print form was generated.
              if (plugin.generateHtmlForAttachmentIfPossible(att, attachFileName + ".html"))
              {
                sb.AppendLine(string.Format("<h4><a href='{0}'>{1} (ПЕЧАТНАЯ ФОРМА)</a> ({2})</h4>",
                  realSubDir + "/" + Path.GetFileName(attachFileName) + ".html", att.FileName, att.attDocType));
              }

              File.WriteAllBytes(attachFileName, att.getFile());
              sb.AppendLine(string.Format("<h4><a href='{0}'>{1}</a> ({2})</h4>", realSubDir + "/" + Path.GetFileName(attachFileName),
                att.FileName, att.attDocType));

            if (frm.SaveSignaturesBox.Checked)
            {
              int i = 1;
              List<CourierSignature> sigs = att.getSignatures();
              foreach (CourierSignature sig in sigs)
              {
                File.WriteAllBytes(attachFileName + ".sign" + i, sig.File);
                sb.AppendLine(string.Format("<a href='{0}'>{1}</a> ",
                  realSubDir + "/" + Path.GetFileName(attachFileName) + ".sign" + i, "ЭП " + sig.FIO));
                i++;
              }
            }
          }
        }

        sb.AppendLine("</div>");
        // A history entry is recorded only in corporate mode.
        if (CourierEngine.CorporateMode) document.addDocHistoryItem("INFO","SAVE","Документ выгружен как архив");
        return sb.ToString();
      }
      finally
      {
        // Every exit, including exceptions, leaves the working directory at the application
        // folder.
        Environment.CurrentDirectory = Application.StartupPath;
      }
    }
  }
}
