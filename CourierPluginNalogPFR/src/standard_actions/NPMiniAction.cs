/*
 * Prepares and opens the NP-Mini declaration module for a chosen taxpayer, then imports the files
 * the module exports. execute picks an organization and KPP, then writes Start.xml into the
 * module's program folder so that it points at a base folder for that payer. It then rebuilds
 * np.xml in that base folder from the payer's registry data, laid over attributes kept in the
 * previous np.xml, and shows the module page modally in NPMiniWebForm. After the form closes,
 * importNewFiles walks the files collected by the form's browser plugin and hands each one the
 * user confirms to an import plugin chosen by file-name prefix. The form and payer are kept in
 * fields, so a later call can resume the earlier session instead of starting over.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Courier.NET.engine;
using System.IO;
using Courier.NET.DB;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog;
using MelveLin.GUI;
using System.Windows.Forms;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using System.Xml;
using static Courier.NET.GUI.ExtChooseFileDlg;
using CourierPluginNalogPFR.standard_plugins.nalog534.ut229;
using System.Runtime.InteropServices;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class NPMiniAction : IActionPlugin
    {
#pragma warning disable 618
        /// <summary>
        /// Hands the call to the CourierEngine overload; an engine of any other type arrives there
        /// as null.
        /// </summary>
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute(engine as CourierEngine, parameter);
        }
#pragma warning restore 618

        /// <summary>
        /// Form and payer survive between calls; both must be set for execute to offer resuming the
        /// earlier session.
        /// </summary>
        private NPMiniWebForm webform = null;
        private string NPFolder = "";
        DateTime time1 = DateTime.Now;
        CourierAbonent np = null;

        protected string getInfo(CourierAbonent np, string key)
        {
            // Joins an address part's name with its type and trims, so a missing type leaves no
            // trailing space, e.g. "Lenina" and "ul" give "Lenina ul", while "Lenina" and "" give
            // "Lenina".
            return (np.getExtProperty("ExtInfo/Address/" + key) + " " + np.getExtProperty("ExtInfo/Address/" + key+"Type")).Trim();
        }

        /// <summary>
        /// Функция копирует все аттрибуты с тэга из origXML в node
        /// </summary>
        protected void copyAttrs(XmlDocument origXML, string tag, XmlNode node)
        {
            // Null means there is nothing to carry over.
            if (origXML == null)
                return;
            try
            {
                // Only the first element with this tag is read; when the tag is absent the lookup
                // yields null, and the failure from reading its attributes is caught below and
                // logged as a warning instead of stopping the export.
                XmlNode origNode = origXML.GetElementsByTagName(tag)[0];
                foreach (XmlAttribute attr in origNode.Attributes)
                {
                    // Existing attributes on node are overwritten by name; callers run this before
                    // setting registry values, so those values win over the copied ones.
                    XmlUtil.setAttrValue(node, attr.Name, attr.Value);
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка копирования доп. настроек из np.xml: " + ex.Message);
            }
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            time1 = DateTime.Now;
            // A fresh form is built on the first run; when a previous session exists and the user
            // declines to resume, the existing form is reused but the organization and files are
            // prepared anew.
            if (webform == null || np == null) {
                webform = new NPMiniWebForm();
            } else {
                if (CourierGUI.Instance.showConfirmDlgYesNo("Продолжить работу с того места, где НП-Мини была закрыта в прошлый раз?\r\n"
                    + "Нажмите \"Нет\", если хотите выбрать новый КПП, маршрут или плательщика, а также если вносились изменения в рег.данные организации.")) {
                    // Resume path: reopens the same form without rewriting Start.xml or np.xml,
                    // then offers the exported files for import.
                    webform.ShowDialog();
                    importNewFiles();
                    return true;
                }
            }
            System.Windows.Forms.WebBrowser browser = webform.webBrowser1;

            // Null means no organization was chosen, so nothing is written and the action reports
            // failure.
            NPInfo? list = selectOrganization();
            if (list == null)
                return false;
            NPInfo npi = list.Value;
            np = npi.np;

            string taxcode = npi.taxcode;
            string PrgFolder = Application.StartupPath + "/NP/dekl/";

            XmlDocument doc = new XmlDocument();
            XmlElement el = XmlUtil.AppendNode(doc, "Старт");
            // One base folder per payer code, KPP and record id, e.g. code 7701234567, KPP
            // 770101001 and Id 42 give NP/dekl/BASE7701234567770101001_42/; CreateDirectory leaves
            // existing folders and their contents in place.
            NPFolder = PrgFolder + "BASE" + np.code + npi.kpp + "_" + np.Id + "/";
            Directory.CreateDirectory(NPFolder);
            Directory.CreateDirectory(NPFolder + "ARHIV");
            Directory.CreateDirectory(NPFolder + "SPRAV");
            Directory.CreateDirectory(NPFolder + "XML");
            XmlUtil.setAttrValue(el, "main", "rennefen");
            XmlUtil.setAttrValue(el, "Год", DateTime.Now.ToString("yyyy"));
            XmlUtil.setAttrValue(el, "КЛАДР", "есть");
            XmlElement el2 = XmlUtil.AppendNode(el, "Директории");
            XmlUtil.setAttrValue(el2, "Программа", PrgFolder);
            XmlUtil.setAttrValue(el2, "База", NPFolder);
            // Start.xml goes to the shared program folder, not the payer folder, so each run
            // overwrites it to point the module at the current payer's base; it is written in
            // Windows-1251.
            File.WriteAllBytes(PrgFolder + "Start.xml", doc.getXmlByteArray(Encoding.GetEncoding(1251), false, " "));

            XmlDocument npXml = null;
            // A missing np.xml leaves an empty document; a load error is logged and the document
            // is still passed on for copying.
            try {
                npXml = new XmlDocument();
                if (File.Exists(NPFolder + "np.xml")) {
                    npXml.Load(NPFolder + "np.xml");
                }
            } catch (Exception ex) {
                RennefenLogger.warn("Ошибка загрузки np.xml: " + ex.Message);
            }

            doc = new XmlDocument();
            // A 10-character INN is treated as a legal entity (ЮЛ); any other length as an
            // individual (ФЛ).
            bool isul = np.code.Length == 10;

            el = XmlUtil.AppendNode(doc, "ФайлНП");
            XmlElement npElem = XmlUtil.AppendNode(el, "Налогоплательщик");
            // Attributes from the old np.xml are copied first, so values the module stored there
            // survive, and the registry values set next replace any with the same name.
            copyAttrs(npXml, "Налогоплательщик", npElem);

            XmlUtil.setAttrValue(npElem, "ИФНС", taxcode);
            var ag = (engine.Reference.get(taxcode, "AGENCIES"));
            // A reference lookup that finds nothing yields an empty attribute rather than failing.
            XmlUtil.setAttrValue(npElem, "НаимИФНС", ag == null ? "" : ag.Value);
            XmlUtil.setAttrValue(npElem, "ОКПО", np.getExtProperty("ExtInfo/OKPO"));
            XmlUtil.setAttrValue(npElem, "ОКАТО", np.getExtProperty("ExtInfo/OKATO"));
            XmlUtil.setAttrValue(npElem, "ОКВЭД", np.getExtProperty("ExtInfo/OKVED"));
            XmlUtil.setAttrValue(npElem, "РегФСС", np.getExtProperty("FSSRegNum"));
            XmlUtil.setAttrValue(npElem, "ВидНП", isul ? "ЮЛ" : "ФЛ");
            XmlUtil.setAttrValue(npElem, "Телефон", np.getExtProperty("ExtInfo/PhoneNumber"));

            XmlElement el2adr = XmlUtil.AppendNode(npElem, "Адрес");
            XmlUtil.setAttrValue(el2adr, "Индекс", np.getExtProperty("ExtInfo/Address/Index"));
            XmlUtil.setAttrValue(el2adr, "КодРегион", np.getExtProperty("ExtInfo/Address/RegionCode"));

            // Region and city names are looked up by the stored values in the RegionCode and
            // Cities reference tables.
            ag = (CourierEngine.Instance.Reference.get(np.getExtProperty("ExtInfo/Address/RegionCode"), "RegionCode"));
            XmlUtil.setAttrValue(el2adr, "Регион", ag == null ? "" : ag.Value);
            ag = (CourierEngine.Instance.Reference.get(np.getExtProperty("ExtInfo/Address/City"), "Cities"));
            XmlUtil.setAttrValue(el2adr, "Город", ag == null ? "" : ag.Value);
            XmlUtil.setAttrValue(el2adr, "Район", getInfo(np, "District"));
            XmlUtil.setAttrValue(el2adr, "НаселПункт", getInfo(np, "Locality"));
            XmlUtil.setAttrValue(el2adr, "Улица", getInfo(np, "Street"));
            XmlUtil.setAttrValue(el2adr, "Дом", np.getExtProperty("ExtInfo/Address/House"));
            XmlUtil.setAttrValue(el2adr, "Корпус", np.getExtProperty("ExtInfo/Address/Corp"));
            XmlUtil.setAttrValue(el2adr, "Кварт", np.getExtProperty("ExtInfo/Address/Apartment"));
            if (isul) {
                XmlElement el3 = XmlUtil.AppendNode(npElem, "ЮЛ");
                copyAttrs(npXml, "ЮЛ", el3);
                XmlUtil.setAttrValue(el3, "ИННЮЛ", np.code);
                XmlUtil.setAttrValue(el3, "НаимОрг", np.Name);
                XmlUtil.setAttrValue(el3, "КПП", npi.kpp);
                XmlUtil.setAttrValue(el3, "ОГРН", np.getExtProperty("ExtInfo/OGRN"));
                XmlElement el4 = XmlUtil.AppendNode(el3, "РукОрг");
                copyAttrs(npXml, "РукОрг", el4);
                XmlUtil.setAttrValue(el4, "Фамилия", np.getExtProperty("ExtInfo/LastName1"));
                XmlUtil.setAttrValue(el4, "Имя", np.getExtProperty("ExtInfo/FirstName1"));
                XmlUtil.setAttrValue(el4, "Отчество", np.getExtProperty("ExtInfo/MiddleName1"));
                el4 = XmlUtil.AppendNode(el3, "Главбух");
                XmlUtil.setAttrValue(el4, "Фамилия", np.getExtProperty("ExtInfo/LastNameBuh"));
                XmlUtil.setAttrValue(el4, "Имя", np.getExtProperty("ExtInfo/FirstNameBuh"));
                XmlUtil.setAttrValue(el4, "Отчество", np.getExtProperty("ExtInfo/MiddleNameBuh"));

            } else {
                XmlElement el5 = XmlUtil.AppendNode(npElem, "ФЛ");
                copyAttrs(npXml, "ФЛ", el5);
                XmlUtil.setAttrValue(el5, "ИННФЛ", np.code);
                XmlUtil.setAttrValue(el5, "ОГРНИП", np.getExtProperty("ExtInfo/OGRN"));
                XmlUtil.setAttrValue(el5, "Фамилия", np.getExtProperty("ExtInfo/LastName1"));
                XmlUtil.setAttrValue(el5, "Имя", np.getExtProperty("ExtInfo/FirstName1"));
                XmlUtil.setAttrValue(el5, "Отчество", np.getExtProperty("ExtInfo/MiddleName1"));
            }
            // np.xml is rewritten on every fresh start, replacing the file read above.
            File.WriteAllBytes(NPFolder + "np.xml", doc.getXmlByteArray(Encoding.GetEncoding(1251), false, " "));

            webform.Height = 1000;
            webform.Width = 1400;
            // The entry page is a local file under NP/dekl/, so its URL passes the browser
            // plugin's check and the plugin can hook the page.
            webform.webBrowser1.Navigate($"{PrgFolder}_Start.htm");
            // Blocks until the user closes the module; only then are exported files offered for
            // import.
            webform.ShowDialog();
            importNewFiles();
            return true;
        }


        private void importNewFiles()
        {
            // Paths come from the browser plugin's list, filled as the module reports each
            // exported file.
            foreach (string file in webform.plugin.ExportedFiles) {
                FileInfo fi = new FileInfo(file);
                string fileName = fi.Name.ToUpper();
                if (CourierGUI.Instance.showConfirmDlg($"Импортировать сгенерированный файл {fi.Name}?")) {
                    DefaultImportDocPlugin plugin = null;
                    // A prefix match on the upper-cased name picks the importer, e.g. no_abc.xml
                    // becomes NO_ABC.XML and goes to ImportNalogXmlPlugin534.
                    if (fileName.StartsWith("NO_"))
                        plugin = new ImportNalogXmlPlugin534();
                    else if (fileName.StartsWith("UT_"))
                        plugin = new ImportUT229Plugin534();
                    else if (fileName.StartsWith("IU_ZAPR_"))
                        plugin = new ImportIONPlugin();
                    else {
                        // Unknown prefixes are reported and skipped, and the loop moves on to the
                        // next file.
                        CourierGUI.Instance.showWarningMessage("Не удалось определить плагин для импорта файла по его имени:\r\n" + fi.Name);
                        continue;
                    }
                    plugin.setEngine(CourierEngine.Instance);
                    plugin.import(fi.FullName);
                }
            }
        }

        /// <summary>
        /// Метод позволяет выбрать организацию-плательщика и КПП
        /// </summary>
        private NPInfo? selectOrganization()
        {
            List<NPInfo> list = ExtChooseFileDlg.GetNPList(true);
            // A single candidate is returned without showing a dialog; an empty list still opens
            // the dialog with no rows.
            if (list.Count == 1)
                return list[0];

            using (SelectListItemForm frm = new SelectListItemForm()) {
                frm.fillColumns("Наименование", "ИНН", "КПП", "Код НО", "Тип");
#pragma warning disable 618
                foreach (NPInfo npi in list) {
                    ListViewItem item = new ListViewItem(npi.np.Name);
                    item.SubItems.Add(npi.np.code);
                    item.SubItems.Add(npi.kpp);
                    item.SubItems.Add(npi.taxcode);
                    item.SubItems.Add(npi.np.type);
                    // Each row carries its NPInfo so that the chosen row can be turned back into a
                    // payer.
                    item.Tag = npi;
                    // Entries of type НП use the normal text colour; every other type is shown in
                    // blue.
                    item.ForeColor = npi.np.type == "НП" ? CustomColorPalette.MainForeColor : System.Drawing.Color.Blue;
                    item.UseItemStyleForSubItems = true;
                    frm.list.Items.Add(item);
                }

                // Anything that is not an NPInfo, including a null result, becomes null here.
                return frm.selectItem() as NPInfo?;
#pragma warning restore 618
            }
        }
    }
}
