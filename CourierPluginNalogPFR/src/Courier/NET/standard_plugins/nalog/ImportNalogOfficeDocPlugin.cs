/*
 * Imports a Word or Excel file as a NALOG-OFFICE document without reading its content; the file is
 * only labelled by its name. The internal file name is built from the organization code, its KPP,
 * the selected recipient's code and the current year, and it is rebuilt each time the user picks
 * another recipient.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.engine;
using Courier.NET;

namespace Courier.NET.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class ImportNalogOfficeDocPlugin : ImportNalogDocPlugin
    {
        /// <summary>
        /// Leading letter of generated names; it must stay "D" for those names to match the mask
        /// set in init.
        /// </summary>
        protected string PREFIX = "D";

        protected override void init()
        {
            docType = "NALOG-OFFICE";
            // Code page 1251 (Windows Cyrillic), also used to encode the .desc attachment.
            encoding = Encoding.GetEncoding(1251);
            isEditingGeneratedFileNameAllowed = true;
            // Accepts D, then either a 12-digit code or a 10-digit code plus a 9-digit KPP, then
            // an 8-digit recipient pair, two year digits and eight digits.
            filemask = @"^D(\d{12}|\d{10}_\d{9})_\d{8}_\d{2}_\d{8}\.doc$";
            SUFFIX  = ".doc";
            isPreviewDocEnabled = false;
            isTesterApplicable = false;			
        }

        /// <summary>
        /// Выбор получателя налоговой отчетности по умолчанию
        /// (должна быть ИФНС в списке адресов или получателей)
        /// </summary>
        protected override void chooseDefaultRecipient()
        {
            // Picks the first recipient whose code equals the organization's КодНО property; if
            // none matches, the selection stays as it was.
            String rcptcode = engine.LocalOrganization.getExtProperty("КодНО");

            for (int i = 0; i < rcpts.Count; i++)
            {
                CourierAbonent rcpt = rcpts[i];
                if (rcpt.code == rcptcode)
                {
                    cdf.RcptBox.SelectedIndex = i;
                    return;
                }
            }
        }
		
        protected override void initDocument(string fname, bool docChecked)
        {
            String fileExt = Path.GetExtension(fname).ToLower();
            // The state is always CHECKED whatever docChecked says, and the lower-cased extension
            // fills the slot the XML import uses for the KND code.
            document.init(docType, fileExt, "", fname,
                   "Файл MS Office " + cdf.SubjectBox.Text,
                   engine.LocalOrganization.Id, recipient.Id, "CHECKED");
        }

        public override string getFileDialogFilter()
        {
            return "Файлы MS Office|*.doc;*.xls";
        }

        protected override bool parseFile(string filename, byte[] content)
        {
            // Content is ignored; docstr only shows the original name in brackets, so parsing
            // always succeeds.
            docstr=@"[Файл MS Office "+Path.GetFileName(originalFileName)+"]"; 

            return true;
        }

        protected override String generateDescription()
        {
            return Path.GetFileName(originalFileName);
        }

        /// <summary>
        /// Empty override, so the base class's availability checks are not run for Office files.
        /// </summary>
        protected override void checkImportAvailability()
        {
        }

        protected override String generateInternalFileName(string filename)
        {   

            if (recipient == null) return "";
            String kpp = engine.LocalOrganization.getExtProperty("КПП");
            if (engine.LocalOrganization.code.Length == 10 && kpp.Length == 0)
                kpp = "111111111"; //для ТОУ
            
            String rcpt = recipient.code;

            if (engine.LocalOrganization.code.Length == 10)
            {   //для юр.лица код удлиняется
                kpp = "_" + kpp;
            }
            // Example: code 1234567890, KPP 123456789 and recipient 7700 give
            // D1234567890_123456789_77007700_YY_00000000.doc, where YY is the last two digits of
            // the current year.
            String genFileName =
            	
                PREFIX + 
                engine.LocalOrganization.code + kpp +
                 "_" + rcpt+rcpt
                 + "_" + DateTime.Now.ToString("yy") + "_00000000" +
                SUFFIX;

            return base.generateInternalFileName(genFileName);
        }

        public override void onSelectedRecipientChanged(int index)
        {
            // With no recipient list loaded there is nothing to index, so the call is ignored.
            if (rcpts==null)
                return;
            recipient = rcpts[index];
            cdf.FileNameBox.Text = generateInternalFileName(originalFileName);
        }

        protected override XmlDocument generateXmlContent()
        {
            XmlDocument xmlAddInfo = document.generateXmlHeaders();
            XmlNode xmlDoc = document.getDocumentXmlNode(xmlAddInfo);
            XmlUtil.setAttrValue(xmlDoc, "Источник", "IMPORTED");
            XmlUtil.setAttrValue(xmlDoc, "ИсходноеИмяФайла", Path.GetFileName(originalFileName));

            return xmlAddInfo;
        }

        public override void addServiceAttachments()
        {
            //добавляем в архив файлы
            document.attachFile(internalName + ".desc", encoding.GetBytes(Path.GetFileName(originalFileName)),
                    "Описание", false);
        }


        protected override string getFormTitle()
        {
            return "Импорт документа MS Office";
        }

    }

}
