using System;
using System.IO;
using System.Text;

using Courier.NET;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using CourierPluginNalogPFR.Utils;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.fss;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class FSSEditDocPlugin : DefaultEditDocPlugin
    {
        #region implemented abstract members of Courier.NET.engine.DefaultEditDocPlugin

        /// <summary>
        /// Назначение типа плагина
        /// </summary>
        protected override void init()
        {
            docType = "ФСС";
        }

        public override void view()
        {
            byte[] content = null;
            ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
            string formDetailsSignatureText = "";
            try
            {
                // A null result is turned into an exception so that both failure paths show one
                // message and leave before anything is rendered.
                content = fileStore.readFile(document.Id, document.filename, false);
                if (content == null)
                    throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
            }
            catch (Exception exc)
            {
                GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла", exc);
                return;
            }

            // Добавим штампы с ЭП к Форме 4
            if (document.getSignatures(false/*не загружать проверенные сигнатуры*/, false).Count > 0 && document.description.Contains("Форма 4") && 
				((GenericArmGUI)CourierGUI.Instance).showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
            {
				// Попытаемся получить квитанцию к этому документу, чтобы взять из нее информацию о тех, кто подпись произвел и когда
				CourierDocument receipt = CourierDocument.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_DESCRIPTION LIKE @param2 AND DOC_STATE='PROCESSED'", new Object[] { document.relatedOriginalDocId, "Квитанция на файл%"});
				
				// Сформируем html с информацией об имеющихся штампах
				formDetailsSignatureText = SignatureDataHtmlGenerator.generateHtmlForSignatureData(document, "SignDataTemplate.htm", receipt);
            }

            // Если не удалось отобразить встроенным просмотрщиком, то откроем во внешней программе
            if (!FSSFileViewerUtil.viewXMLFSSFile(document.filename, content, true, formDetailsSignatureText))
                GenericArmEngine.viewInShell(document.filename, content);
        }

        #region implemented abstract members of CourierDocPlugin
        public override byte[] getContentInWin1251(byte[] content)
        {
            // The HTML text is re-encoded to Windows-1251 bytes.
            return Encoding.GetEncoding(1251).GetBytes(getContentAsHtml(content));
        }

        /// <summary>
        /// Содержимое документа в виде html
        /// </summary>
        /// <param name='content'>
        /// Content. Массив байтов из файла вычитанного из хранилища
        /// </param>
        public override string getContentAsHtml(byte[] content)
        {
            // Если zip-файл - то нельзя ничего показать
            if (document.filename.EndsWith(".zip"))
                return "<html><head></head><body>Невозможно отобразить документ данного типа в виде текста</body></html>";

            // This ignores the content argument and reads the document's stored content again.
            return XmlUtil.getXmlAsString(document.getDocContent());
        }
        #endregion
        #endregion
    }

    [CourierDocPlugin]
    public class FSSEditErrorDocPlugins : FSSEditDocPlugin
    {
        /// <summary>
        /// Назначение типа плагина
        /// </summary>
        protected override void init()
        {
            docType = "ФСС";
            code = "ошибка";
        }

        protected Encoding getEncoding()
        {
            // Files whose name contains "errorfss" are read as Windows-1251; any other error file
            // is read as UTF-8.
            return document.filename.Contains("errorfss") ?   Encoding.GetEncoding(1251) : Encoding.UTF8;
        }
        /// <summary>
        /// Отображение файла для просмотра 
        /// </summary>
        public override void view()
        {
            // используем локальный файл и открываем его как текст
            using (new ViewDocForm())
            {
                // The document Id makes the temp file name, so reopening the same document
                // overwrites its earlier copy.
                string file = GenericArmEngine.TempPath + "/error" + document.Id.ToString () + ".htm";
                // The text is encoded back with the same encoding it was decoded with, so the temp
                // file keeps the source's byte layout.
                string s = fixExternalLinks();// будет в кодировке, что в файле, поэтому восстанавливаем в оригинальной
                File.WriteAllBytes(file, getEncoding ().GetBytes (s));
				// Backslashes are turned into "//" before the path is passed to the shell.
				GenericArmEngine.viewInShell(file.Replace("\\", "//"), false);
            }
        }

        /// <summary>
        /// заменяет относительные ссылки в документе на абсолютные
        /// </summary>
        /// <returns>исправленный html</returns>
        string fixExternalLinks()
        {
            try
            {
                // здесь неправильные кодировки
                return fixExternalLinks(getEncoding().GetString(document.getDocContent()));
            }catch 
            {
                // If decoding with the chosen encoding throws, the content is decoded again as
                // Windows-1251.
                return fixExternalLinks(Encoding.GetEncoding(1251).GetString(document.getDocContent()));
            }
        }

        string fixExternalLinks(string s)
        {
            return fixExternalLinksStatic(document.filename.Contains("errorfss"), s);
        }
        public static string fixExternalLinksStatic(bool isFss, string s)
        {
            // Files whose name contains "errorfss" take their base from the gateway client's
            // endpoint host; all others use the FSS/FSSSite setting.
            string temp = isFss ?
                "http://" + new FSS.GatewayServiceClient().Endpoint.ListenUri.Host :
                CourierEngine.Instance.getSetting("FSS", "FSSSite");
            // Only links rooted at "/" or starting with ".." in quoted attributes are rewritten;
            // other relative forms stay as they are.
            s = s.Replace("src=\"/", "src=\"" + temp + "/");
            s = s.Replace("href=\"/", "href=\"" + temp + "/");
            // The ".." is swapped for the base, so "src='../img/a.png'" becomes the host followed
            // by "/img/a.png".
            s = s.Replace("src='..", "src='" + temp);
            s = s.Replace("href='..", "href='" + temp);
            return s;
        }

        /// <summary>
        /// Error documents never have a text view, so this fixed stub page is always returned.
        /// </summary>
        public override string getContentAsHtml(byte[] content)
        {
            return "<html><head></head><body>Невозможно отобразить документ данного типа в виде текста</body></html>";
        }
        /// <summary>
        /// Отображение файла для просмотра как текста
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        public override void viewFileAsText(string filename, byte[] content)
        {
            // The temp name comes only from the file name without its extension, so files sharing
            // a base name overwrite each other.
            string tempFilename = GenericArmEngine.TempPath+Path.DirectorySeparatorChar+ Path.GetFileNameWithoutExtension(filename)+".html";

            String text1251 = "<html><head></head><body>Невозможно отобразить документ данного типа в виде текста</body></html>";
            // The stub page is written in Windows-1251.
            File.WriteAllBytes(tempFilename, Encoding.GetEncoding(1251).GetBytes(text1251));

            GenericArmEngine.viewInShell(tempFilename);
        }
    }
    /// <summary>
    /// This plugin changes only the code "РЛН" and inherits all viewing behavior.
    /// </summary>
    [CourierDocPluginAttribute]
    internal class FSSEditRLNDocPlugin : FSSEditDocPlugin
    {
        /// <summary>
        /// Назначение типа плагина
        /// </summary>
        protected override void init()
        {
            docType = "ФСС";
            code = "РЛН";
        }
    }
}
