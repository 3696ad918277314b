/*
 * Creates a "NALOG534ZIV" request document for a tax authority and stores an extra plain-text copy
 * of it. createDoc reserves a yearly numbered file name and lets the base plugin create the
 * document. It then reads TaxCode from the document content to choose an unblocked recipient
 * abonent, regenerates the XML headers, marks the document CHECKED and saves it. Only after that
 * save does saveDocumentIn23Format reload the content and write the text form under the new file
 * name; addWarrantIfNeed is called last.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;
using System.Xml;
using System.Xml.Serialization;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    [CourierDocPluginAttribute]
    public class CreateZIVPlugin: DefaultCreateDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "NALOG534ZIV";
            this.AvailableRecipientType = "НО";
            this.docDescription = "Запрос на информационную выписку";
            this.checkRecipientEmailDomain = true;
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            string filename = CreateZIVPlugin.generateFileName(base.document);

            int? res =  base.createDoc(doctype, code, version, docToClone);
            if (res != null)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(this.document.getDocContentXML());
                XmlNode docnode = this.document.getDocumentXmlNode(document);
                string ziv_tax_code = docnode.SelectSingleNode("TaxCode").InnerText;
                // The recipient must be an unblocked abonent whose code equals TaxCode. Otherwise
                // an exception is thrown after base.createDoc has already run.
                int? abonId = DBHelper.executeScalar<int?>("SELECT ABN_ID FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_BLOCKED=0", ziv_tax_code);
                if (abonId == null)
                    throw new Exception("Не найден налоговый орган " + ziv_tax_code);

                this.document.receiverAbnId = abonId.Value;
                this.document.filename = filename;
                document = this.document.generateXmlHeaders(docnode);
                this.document.state = "CHECKED";
                this.document.update();

                // The regenerated headers are saved before saveDocumentIn23Format, which reloads
                // the content through getDocContentXML and writes under the filename set above.
                this.document.updateDocContentXML(document);

                // сохранение файла в формате 2.3.
                saveDocumentIn23Format(this.document);

                CreateZIVPlugin.addWarrantIfNeed(this.document, docnode, true);
            }

            return res;
        }

        /// <summary>
        /// Continues from this organization's highest existing name with the same prefix. That name
        /// is found by descending string order, which works because the suffix is always three
        /// digits. If the highest is "Z5678924.507" the next is ".508". With no match, the
        /// ZStartNum setting (default 500) gives ".501". A found number below the start is raised
        /// to it, and 999 or more throws, so ".999" is the last name issued.
        /// </summary>
        public static string generateFileName(CourierDocument doc)
        {
            // формат имени Z<5 цифр ИНН><2 цифры года>.<3-значный порядковый номер запроса>
            string year = DateTime.Now.ToString("yy");
            
            string innPart = getINNPart(Courier.NET.engine.CourierEngine.Instance.LocalOrganization.code);
            string filePrefix = "Z" + innPart + year;
            string maxNum = DBHelper.executeScalar<string>(@"select top(1) DOC_FILENAME 
                from DOCS
                where 
                    DOC_SENDER_ABN_ID=@param1
                    and DOC_FILENAME LIKE @param2
                order by DOC_FILENAME desc", Courier.NET.engine.CourierEngine.Instance.LocalOrganization.Id, filePrefix + "%");
            int startRequestNum = 0;
            try
            {
                // An unparsable setting leaves the start at 0, so numbering then begins at 001.
                startRequestNum = int.Parse(Courier.NET.engine.CourierEngine.Instance.getSetting("NOFormat", "ZStartNum", "500"));
            }
            catch
            {

            }
            int nextNum = startRequestNum;
            if (maxNum != null)
            {
                // Takes the three characters after the first '.', which form the numeric suffix of
                // the found name.
                string lastFileNum = maxNum.Substring(maxNum.IndexOf('.') + 1, 3);
                nextNum = int.Parse(lastFileNum);
                if (nextNum < startRequestNum)
                    nextNum = startRequestNum;
                if (nextNum >= 999)
                    throw new Exception("Квота запросов за этот год исчерпана!");
            }
            string reqNum = (nextNum + 1).ToString();
            while (reqNum.Length < 3) // 3 цифры, дополняем нулями
                reqNum = "0" + reqNum;
            return filePrefix + "." + reqNum;
        }

        /// <summary>
        /// Returns five INN digits: positions 4 to 8 of a 10-digit INN ("1234567890" gives "56789")
        /// or 5 to 9 of a 12-digit one. Any other length is returned whole.
        /// </summary>
        protected static string getINNPart(string inn)
        {
            if (inn.Length == 10) return inn.Substring(4, 5);
            else if (inn.Length == 12) return inn.Substring(5, 5);
            return inn;
        }

        public static void addWarrantIfNeed(CourierDocument document, XmlNode docnode, bool showInfoMsg)
        {
            string doverInn = docnode.SelectSingleNode("INN").InnerText;
            string doverKpp = docnode.SelectSingleNode("KPP").InnerText;
        }

        /// <summary>
        /// Сохранение документа в формате 2.3, нужно для обработки сервером ЕФС-1
        /// </summary>
        /// <param name="document"></param>
        public static void saveDocumentIn23Format(CourierDocument document)
        {
            XmlDocument document1 = new XmlDocument();
            document1.LoadXml(document.getDocContentXML());
            XmlNode docnode = document.getDocumentXmlNode(document1);

            StringBuilder resultingText = new StringBuilder();
            DateTime now = DateTime.Now;

            #region Начальный блок
            // ins is the sender identifier. A 10-character INN gets "**" and the KPP, while any
            // other length gets nine '*'. For example, INN "1234567890" with KPP "123456789" gives
            // "1234567890**123456789".
            string innn = docnode.SelectSingleNode("INN").InnerText.Trim();
            string ins = innn;

            if (ins.Length == 10)
                ins += "**" + docnode.SelectSingleNode("KPP").InnerText.Trim();
            else
                ins += "*********";

            //имя файла имеет маску <идентификатор отправителя><дата><время>
            // где <идентификатор отправителя> = ИНН плательщика + КПП, если ИП то звёздочки
            // <дата> = текущая дата в формата ггггммдд
            // <время> = время в формате ччммсс

            string fileName = ins + now.ToString("yyyyMMddHHmmss");

            // вырезаем последние 4 символа
            string id = now.Ticks.ToString();
            // The last four digits of the current Ticks vary the document ID between calls on the
            // same day.
            id = id.Substring(id.Length - 4);

            // идентификатор документа собирается из ИНН отправителя (10 цифр) КПП(9 цифор)
            // дата в формате ГГГГММДД и последние 4 цифры  Ticks текущей даты и времени
            string docId = ins + now.ToString("yyyyMMdd") + id;
            resultingText.AppendLine("ИдФайл:" + fileName);
            resultingText.AppendLine("ТипИнф:ЗАЯВИНФВЫПИС");
            resultingText.AppendLine("ИдПол:" + docnode.SelectSingleNode("TaxCode").InnerText);

            // формат <название приложения> <версия>
            resultingText.AppendLine("ВерсПрог:" + MelveLin.engine.GenericArmEngine.ProductName + " " + MelveLin.engine.GenericArmEngine.ProductVersion);
            resultingText.AppendLine("###");
            #endregion

            #region Блок отправителя
            // An INN shorter than 12 characters selects the organization block, which requires
            // AbonentName, Phone, Position and the name nodes. The person block tolerates a
            // missing Phone and writes an empty value.
            if (innn.Length < 12)
            {
                resultingText.AppendLine("НаимОтпрЮл:" + docnode.SelectSingleNode("AbonentName").InnerText);
                resultingText.AppendLine("ТелОтпр:" + docnode.SelectSingleNode("Phone").InnerText);
                resultingText.AppendLine("ДолжнОтпр:" + docnode.SelectSingleNode("Position").InnerText);
                resultingText.AppendLine("ФИООтпр:"
                    + docnode.SelectSingleNode("LastName").InnerText.Trim() + ","
                    + docnode.SelectSingleNode("FirstName").InnerText.Trim() + ","
                    + docnode.SelectSingleNode("MiddleName").InnerText.Trim());
            }
            else
            {
                resultingText.AppendLine("ФИООтпрФЛ:"
                    + docnode.SelectSingleNode("LastName").InnerText.Trim() + ","
                    + docnode.SelectSingleNode("FirstName").InnerText.Trim() + ","
                    + docnode.SelectSingleNode("MiddleName").InnerText.Trim());
                resultingText.AppendLine("ТелОтпр:" + docnode.SelectSingleNode("Phone")?.InnerText);
            }
            resultingText.AppendLine("###");
            #endregion

            resultingText.AppendLine("@@@");

            #region Блок документа
            resultingText.AppendLine("ИдДок:" + docId);
            resultingText.AppendLine("ДатаДок:" + now.ToString("dd.MM.yyyy"));
            resultingText.AppendLine("ВыпСформ:" + docnode.SelectSingleNode("Date").InnerText);
            resultingText.AppendLine("###");
            #endregion

            #region Блок выписки
            // Each KBK/Row produces one record: its second child is written as НаимНалог and its
            // first as КБК, in that order.
            foreach (XmlNode vip_item in docnode.SelectNodes("KBK/Row"))
            {
                resultingText.AppendLine("НаимНалог:" + vip_item.ChildNodes[1].InnerText);
                resultingText.AppendLine("КБК:" + vip_item.ChildNodes[0].InnerText);
                resultingText.AppendLine("###");
            }
            #endregion
            resultingText.AppendLine("@@@");

            // After the closing "===" marker, the text is stored as code page 866 bytes under the
            // document's ID and file name.
            resultingText.AppendLine("===");
            // сохроняем 
            Courier.NET.engine.CourierEngine.Instance.getFileStore().writeFile
                (document.Id, document.filename, System.Text.Encoding.GetEncoding(866).GetBytes(resultingText.ToString()));
        }

    }
}
