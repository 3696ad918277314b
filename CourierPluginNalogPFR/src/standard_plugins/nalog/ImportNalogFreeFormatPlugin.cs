/*
 * Imports free-format tax documents, with behaviour that depends on whether the 534 LETTER format
 * is active. In that mode the file dialog offers many file types and allows several files, and
 * import wraps all chosen files into one NALOG534NPLETTER letter built by CreateNpLetterPlugin.
 * Otherwise the selection goes unchanged to the import plugin registered for TEXT, or for
 * NALOG-OFFICE when a .DOC or .XLS file is among the files. In both modes, a file whose name looks
 * like formalized reporting stops the import with a warning before anything is created.
 */
using System;
using System.Collections.Generic;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.standard_plugins.nalog;
using CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class ImportNalogFreeFormatPlugin : DefaultImportDocPlugin
    {
        protected override void init()
        {
            docType = "NALOG-FREE";
            checkRecipientEmailDomain = true;
        }

        public override string getFileDialogFilter()
        {
            // The filter offered depends on the same 534 LETTER check that decides, in import,
            // whether a letter is built or the work is delegated.
            if (isFormat534Now("LETTER"))
            {
                //Во второй версии ф534 все значения из истории поддерживаются, при этом кроме doc и xls стали возможны почти все типы
                return "Все разрешенные документы|*.doc;*.docx;*.xls;*.xlsx;*.txt;*.rtf;*.odt;*.odf;*.ods;*.pdf;*.jpg;*.jpeg;*.tiff;*.tif;*.html|Файлы текстовых документов|*.doc;*.docx;*.txt;*.rtf;*.odf;*.odt|Файлы электронных таблиц|*.xls;*.xlsx;*.ods|Файлы изображений|*.jpg;*.jpeg;*.tiff;*.tif;*.png|Прочие|*.pdf;*.html|Все типы (не рекомендуется)|*.*";

            }
            else return "Неформализованные документы (MS Office, текст)|*.txt;*.doc;*.xls";
        }

        public override bool isMultiFile()
        {
            return isFormat534Now("LETTER");
        }

        public override bool import(string filename)
        {

            string newdocType = "TEXT";
            FullFileName = filename;
            // The filename may hold several paths joined by '|', which matches the multi-file
            // mode; empty pieces such as those in "a||b" are dropped.
            string[] files = filename.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string file in files)
            {
                string upperName = System.IO.Path.GetFileName(file).ToUpper();
                // One .DOC or .XLS file among several is enough to switch the whole selection to
                // NALOG-OFFICE, because the value is never reset to TEXT.
                if (upperName.EndsWith(".DOC") || upperName.EndsWith(".XLS"))
                {
                    newdocType = "NALOG-OFFICE";
                }
                //Если файл явно fNO или NDR, то просим импортировать как НБО
                else if (LetterForm.OldMNSFileNameMask.IsMatch(upperName) ||
                    upperName.EndsWith(".XML") &&
                    (upperName.StartsWith("NO_") || upperName.StartsWith("ДОХОД_2НДФЛ_") || upperName.StartsWith("NP_")))
                    throw new RegularExceptionWithMessage("Возможно, данный файл является файлом ФОРМАЛИЗОВАННОЙ отчетности!\r\nВ этом случае, его надо импортировать как файл НБО.", "WARN");
            }


            // This branch runs only after the loop, so a formalized-looking name still aborts the
            // letter.
            if (isFormat534Now("LETTER"))
            {
                //По формату ПФР 534: Для отправки формализованных файлов создаем соответствующее письмо!
                CreateNpLetterPlugin createDocument = new CreateNpLetterPlugin();
                createDocument.addFiles(new List<string>(files));
                createDocument.setEngine(engine);
                // Success means createDoc returned a value; the created document is read back from
                // the creator either way.
                bool r = createDocument.createDoc("NALOG534NPLETTER").HasValue;
                document = (CourierDocument)createDocument.getDocument();
                return r;
            }                    
            else
            {
                // The original '|'-joined string is passed on, not the split array, so the
                // delegate plugin does its own splitting if it needs any.
                IImportDocPlugin plugin = engine.PluginsManager.getImportDocPlugin(newdocType);
                bool r = plugin.import(filename);
                document = (CourierDocument)plugin.getDocument();
                return r;

            }
        }
    }
}
