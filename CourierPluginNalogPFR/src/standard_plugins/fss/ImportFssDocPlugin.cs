using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MelveLin.util;
using MelveLin.mns;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    /// <summary>
    /// Импорт исходящего документа СФР из файла: своя проверка файла (customCheck), затем ФЛК плагином
    /// проверки (getCheckPlugin); документ, не прошедший ФЛК, остается черновиком.
    /// </summary>
    public class ImportFssDocPlugin : DefaultImportDocPlugin
    {
        /// <summary>
        /// Наибольший размер файла в байтах (0 - без ограничения)
        /// </summary>
        protected long maxContentLength = 0;

        /// <summary>
        /// Документ прошел ФЛК
        /// </summary>
        protected bool docChecked = false;

        /// <summary>
        /// Тип сообщения (для документов, отправляемых веб-сервисами СФР)
        /// </summary>
        protected string messageType = "";

        protected override void init()
        {
            docType = "ФСС";
        }

        /// <summary>
        /// Проверка содержимого файла (content уже прочитан)
        /// </summary>
        protected virtual bool customCheck(string filename)
        {
            return true;
        }

        /// <summary>
        /// Плагин ФЛК для документа этого вида
        /// </summary>
        protected virtual DefaultCheckDocPlugin getCheckPlugin()
        {
            return new CheckFSSDocPlugin();
        }

        /// <summary>
        /// Заголовок окна импорта
        /// </summary>
        protected virtual string getFormTitle()
        {
            return "Импорт файла " + generateDescription();
        }

        protected virtual byte[] readFileContent(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            if (maxContentLength > 0 && data.Length > maxContentLength)
                throw new Exception("Размер файла " + Path.GetFileName(filename) + " (" + data.Length + " байт) превышает допустимый (" + maxContentLength + " байт)!");
            return data;
        }

        /// <summary>
        /// Папки, счетчики которых обновляются после импорта
        /// </summary>
        protected virtual string[] getFoldersNamesForHotCount()
        {
            return new[] { "DRAFT", "DRAFT_ALL", "OUTBOX" };
        }

        /// <summary>
        /// Документ с таким именем файла уже есть: импортировать ли его еще раз
        /// </summary>
        protected virtual bool askForSendDuplicate(string fname)
        {
            return CourierGUI.Instance.showWarningDlgYesNo("Документ с именем файла " + fname + " уже импортирован в программу. Импортировать его еще раз?");
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            this.content = readFileContent(filename);
            cdf.Text = getFormTitle();
            string fname = Path.GetFileName(filename);
            CourierDocument existing = CourierDocument.get<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_FILENAME=@param2 AND DOC_PURGED=CAST(0 as bit)",
                engine.LocalOrganization.Id, fname);
            if (existing != null && !askForSendDuplicate(fname))
                return false;
            return parseAndCheck(filename);
        }

        /// <summary>
        /// Своя проверка файла и ФЛК; результат ФЛК - в docChecked
        /// </summary>
        protected virtual bool parseAndCheck(string filename)
        {
            if (!customCheck(filename))
                return false;
            docChecked = true;
            DefaultCheckDocPlugin checkPlugin = getCheckPlugin();
            if (checkPlugin != null)
            {
                CourierDocument tmp = new CourierDocument();
                tmp.setDocType(docType, code, version);
                tmp.filename = Path.GetFileName(filename);
                checkPlugin.setEngine(engine);
                checkPlugin.setDocument(tmp);
                docChecked = checkPlugin.check(content);
            }
            RennefenLogger.info("Документ " + Path.GetFileName(filename) + (docChecked ? " прошел" : " не прошел") + " встроенный ФЛК");
            return true;
        }

        /// <summary>
        /// Проверка файла по схеме: список ошибок (пустой - ошибок нет)
        /// </summary>
        protected List<string> checkByXsdSchema(string filename, byte[] content, string xsdSchema)
        {
            List<string> schemas = new List<string>();
            XsdUtil.getAllSchemas("XDesc/" + xsdSchema, schemas);
            return XmlUtil.xsdCheck(content, "XDesc/" + xsdSchema, schemas);
        }

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument xml = base.generateXmlContent();
            addExtraHeaders(xml);
            return xml;
        }

        /// <summary>
        /// Дополнительные реквизиты документа
        /// </summary>
        protected virtual void addExtraHeaders(XmlDocument xml)
        {
        }

        /// <summary>
        /// Документ записан в БД (с файлом и содержимым): подклассы добавляют вложения и т.п.
        /// </summary>
        protected virtual void afterDocumentInserted()
        {
        }

        protected override void addMoreAttachments()
        {
            base.addMoreAttachments();
            afterDocumentInserted();
        }

        protected override void initDocument(string fname, bool docChecked)
        {
            base.initDocument(fname, docChecked && this.docChecked);
        }
    }
}
