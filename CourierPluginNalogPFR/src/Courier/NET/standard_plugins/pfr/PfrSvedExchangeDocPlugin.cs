using System;
using Courier.NET.engine;
using MelveLin.transport;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.standard_plugins.pfr;
using MelveLin.engine;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// Плагин обмена сведениями в ПФР
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrSvedExchangeDocPlugin:PfrExchangeDocPlugin
    {
        /// <summary>
        /// File name of the batch description attached to outgoing data.
        /// </summary>
        public const string DESCRIPTION_FILE_NAME="описаниеСведений.xml";

        /// <summary>
        /// Тип вложения "Пояснительная записка" в исх. пачке сведений
        /// </summary>
        protected const string ATT_NOTE_FILE_TYPE="сведенияПриложение";

        /// <summary>
        /// Note attachment type used in compatibility mode; see getSvedNoteFileType.
        /// </summary>
        protected const string ATT_NOTE_FILE_TYPE_JE_COMPAT = "пояснительнаяЗаписка";

        public const string ATT_DESC_TYPE = "описаниеСведений";


        protected override void init()
        {
            base.init();
            docType = "СведенияПФР";
        }

        /// <summary>
        /// Получить тип (kind) вложения, который определяет, является ли это вложение пояснительной запиской к пачке сведений.
        /// Зависит от настройки Debug/PFRJECompatMode
        /// </summary>
        /// <returns></returns>
        public static string getSvedNoteFileType()
        {
            // The setting defaults to "TRUE", so compatibility mode is on unless it is explicitly
            // turned off.
            string s = CourierEngine.Instance.getSetting("Debug", "PFRJECompatMode", "TRUE");
            if (s.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
                // В старых реализациях принятой пачке сведений вкладывались в пояснительную записку файлы пачек сведений и описаний со своими kind
                return ATT_NOTE_FILE_TYPE_JE_COMPAT;
            }
            else
            {
                // Согласно спецификации и для совместимости с ЭДО - для каждого входящего сведения должен быть свой kind
                return ATT_NOTE_FILE_TYPE;
            }

        }
        
        protected override string getMainDocType()
        {
            return ATT_DESC_TYPE;
        }

        /// <summary>
        /// Входящий документ, который есть смысл рассматривать как документ, а не как часть документа
        /// </summary>
        /// <param name="uniDoc"></param>
        /// <returns></returns>
        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            // Only delivery confirmations and protocols count as separate incoming documents;
            // other incoming items are treated as parts of one.
            return uniDoc.DocType == "подтверждениеПолучения" || uniDoc.DocType == "протокол";
        }

    }
}
