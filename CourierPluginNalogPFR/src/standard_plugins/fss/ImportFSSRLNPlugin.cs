/*
 * Imports an employer's register of sick-leave certificates (code "РЛН") as XML. It rejects files
 * whose EMPL_REG_NO attribute, file name or region does not fit the local organization.
 * customCheck parses the loaded content and compares registration numbers, skipping both
 * comparisons for representative accounts. The file dialog filter and the region gate in
 * isAvailableForAbonent use the same registration number from the organization settings. Checking
 * and parsing are handed to CheckFSSLNDocPlugin and FSSRLNParsingPlugin.
 */
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System.Linq;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class ImportFSSRLNPlugin : ImportFssDocPlugin
    {
        protected override void init()
        {
            this.maxContentLength = 0;            
            base.init();
            // The code and preview flag are assigned after base.init, so any values base.init
            // gives these fields are replaced.
            this.code = "РЛН";
            this.isPreviewDocEnabled = true;
        }

        protected override bool customCheck(string filename)
        {
            XmlDocument doc = new XmlDocument();
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(content))
            {
                doc.Load(memoryStream);
            }
            // The XPath matches an EMPL_REG_NO attribute on any element; the first one in document
            // order supplies the number.
            XmlNode node = doc.SelectSingleNode("//@EMPL_REG_NO");
            if (node == null)
            {
                ((GenericArmGUI)this.engine.getGUI()).showErrorMessage("В файле не обнаружен реквизит с регистрационным номером (EMPL_REG_NO)!");
                return false;
            }
            string regNo = node.InnerText;
            bool isRepresentative = (CourierAbonentFSSClient.isAccRepresantative(engine.LocalOrganization));
            // Representative accounts may import files of other employers, so only
            // non-representatives must match the organization code.
            if (!isRepresentative && regNo != this.engine.LocalOrganization.code)
            {
                ((GenericArmGUI)this.engine.getGUI()).showErrorMessage("Рег. номер " + regNo + " в документе не совпадает с рег. номером в настройках учетной записи!");
                return false;
            }

            // В имени файла рег. номер находится в любом случае
            filename = System.IO.Path.GetFileName(filename);
            // The number is the second underscore-separated part of the file name, matching the
            // E_{regNo}_... pattern of getFileDialogFilter; this comparison ignores case, unlike
            // the exact comparison with the organization code above.
            string token = filename.Split('_')[1];
            if (!isRepresentative && !token.Equals(regNo, System.StringComparison.InvariantCultureIgnoreCase))
            {
                ((GenericArmGUI)this.engine.getGUI()).showErrorMessage($"Рег. номер в имени файла {token} не совпадает с рег. номером в документе {regNo}!");
                return false;
            }

            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new CheckFSSLNDocPlugin();
        }

        public override System.Type getFileParsingFilterType()
        {
            // An instance is created only to obtain its runtime type.
            FSSRLNParsingPlugin plugin = new FSSRLNParsingPlugin();
            return plugin.GetType();
        }

        public override string getFileDialogFilter()
        {
            string regNo = engine.LocalOrganization.code;
            bool isRepresentative = (CourierAbonentFSSClient.isAccRepresantative(engine.LocalOrganization));
            // Ten question marks let the dialog show files for any ten-character registration
            // number.
            if (isRepresentative) regNo = "??????????";
            return $"Реестр листков нетрудоспособности|E_{regNo}_????_??_??_*.xml";
        }

        protected override string generateDescription()
        {
            return "Файл Реестр листков нетрудоспособности";
        }

        protected override string getFormTitle()
        {
            return "Импорт файла Реестр листков нетрудоспособности";
        }

        protected override bool askForSendDuplicate(string fname)
        {
            ((GenericArmGUI)this.engine.getGUI()).showWarningMessage("Файл не может быть импортирован: Документ с таким именем файла уже импортирован в программу.\r\nВ случае, если уже импортированный файл еще не отправлен или не получен ответ - доведите документооборот до конца.\r\nЕсли он удален в корзину, чтобы импортировать новую версию - удалите его из корзины(невосстановимо).");

            // Always returning false means a file with the same name can't be imported again until
            // the earlier one is removed, as the message explains.
            return false;
        }

        /// <summary>
        /// Проверка, доступен ли функционал для текущего абонента
        /// </summary>
        /// <returns></returns>
        public override bool isAvailableForAbonent(Courier.NET.DB.CourierAbonent abn, out string errorMessage)
        {            
            errorMessage = "";
            if (!base.isAvailableForAbonent(abn, out errorMessage))
            {
                return false;
            }

            // The setting lists two-character region prefixes of registration numbers; "*" opens
            // the function to every region.
            string regions = ((MelveLin.engine.GenericArmEngine)this.engine).getSetting("FSS", "RLNRegions");
            if ("*".Equals(regions))
                return true;

            string regNo = engine.LocalOrganization.code;
            if (regNo == null || regNo.Length < 2)

            {
                CourierGUI.Instance.showWarningMessage("Не заполнен (или заполнен неверно) регистрационный номер в настройках абонента!");
                return false;
            }
            string code = regNo.Substring(0, 2);

            // Commas, semicolons and spaces all separate entries: "77; 50" with regNo "7712345678"
            // gives code "77" and access, while a missing code leaves errorMessage explaining the
            // refusal.
            var regionsList = regions.Split(",; ".ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
            var contains = regionsList.Contains(code);
            if (!contains)
                errorMessage = "Внимание!\r\nВаш регион не включен в зону прямых выплат, в связи с чем отправка реестра ЛН невозможна.\r\nПожалуйста, свяжитесь с СФР в Вашем регионе, для уточнения способов отправки документа.";
            return contains;
        }        
    }
}
