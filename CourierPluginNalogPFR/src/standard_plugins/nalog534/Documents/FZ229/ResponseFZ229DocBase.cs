using System;
using System.Xml;

using Courier.NET.engine;
using MelveLin.util;
using MelveLin.transport;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229
{
    /// <summary>отчетность для ПФР по ФЗ-229 - ответы</summary>
    public class ResponseFZ229DocBase : Document534Base
    {

        /// <summary>Информационное сообщение, на которое делается ответ</summary>
        public FZ229InfSoobDoc infSoob { get; set; }

        /// <summary>Разархивированный контейнер на который делается ответ</summary>
        public UniFormatContainer origContainer { get; set; }

        /// <summary>
        /// Stays null when no confirmation was parsed or the path "Файл/Документ/СведПодтв" is
        /// absent.
        /// </summary>
        protected XmlNode SvedPodtvNode;

        private XmlDocument PodtvDatu { get; set; }

        /// <summary>
        /// Decompresses the document in place before parsing it, so the passed document is left
        /// decompressed.
        /// </summary>
        protected void ParsePodtv(UniFormDocument podtvDoc)
        {
            if (podtvDoc.Compressed)
                podtvDoc.decompress();
            // When the result is null, SvedPodtvNode keeps any earlier value.
            PodtvDatu = XmlUtil.loadFromBytes(podtvDoc.DocContent);
            if (PodtvDatu != null)
                SvedPodtvNode = PodtvDatu.SelectSingleNode("Файл/Документ/СведПодтв");
        }

        protected void ParsePodtv(byte[] podtv)
        {
            // обработка документа
            PodtvDatu = XmlUtil.loadFromBytes(podtv);
            if (PodtvDatu != null)
                SvedPodtvNode = PodtvDatu.SelectSingleNode("Файл/Документ/СведПодтв");
        }

        //вложения
        protected void fillAttachmentsNode(XmlNode svKvitNode)
        {
            //Проходим по документам и ВЫДЕРГИВАЕМ ИЗ НИХ ВЛОЖЕНИЯ
            foreach (IUniFormDocument document in origContainer.Docs)
            {
                // Only documents of type "приложение" are listed. The comparison is exact and
                // case-sensitive.
                if (!document.DocType.Equals("приложение"))
                    continue;
                //Добавление вложения (если это вложение)
                //И только вложения

                XmlNode imyaPrinFile = svKvitNode.OwnerDocument.CreateElement("ИмяПринятФайла");
                // The name is written without its extension, for example "a_b.xml" becomes "a_b".
                imyaPrinFile.InnerText = System.IO.Path.GetFileNameWithoutExtension(document.OriginalDocFileName);
                svKvitNode.AppendChild(imyaPrinFile);
            }
        }

        /// <summary>Возвращает имя НО (из AGENCIES) по коду</summary>
        /// <param name="code">Код НО</param>
        protected string getNONameByCode(string code)
        {
            // Takes the first REFERENCE row in category AGENCIES whose key is the code.
            object o = MelveLin.util.DBHelper.executeScalar(
                "SELECT TOP(1) REF_VALUE FROM REFERENCE WHERE REF_KEY=@param1 AND REF_CATEGORY='AGENCIES'", code); // для соц сервисов
            // When no row is found or the value is DBNull, the name falls back to "НО " plus the
            // code.
            string noName = "НО " + code;
            if (o!=null && !o.Equals(DBNull.Value)) noName = ((string)o);
            return noName;
        }

        //добавление узла - отправитель - Физ/Юрид
        protected XmlNode addNPNode(XmlElement docNode, XmlDocument xml)
        {
            XmlNode SvAdrNode = xml.CreateElement("СвАдр");
            docNode.AppendChild(SvAdrNode);

            string inn = infSoob.payerInfo.inn;
            // A 10-character payer INN selects ЮЛ, and any other length selects ФЛ.
            string polElement = inn.Length == 10 ? "ЮЛ" : "ФЛ";
            return XmlUtil.CopyNode(XmlUtil.getFirstSubnode(infSoob.payerNode), polElement, SvAdrNode);
        }
        //добавление отправителя НО
        protected void addNONode(XmlElement docNode, XmlDocument xml)
        {
            XmlNode SvOtpDokNode = xml.CreateElement("СвОтпрДок");
            docNode.AppendChild(SvOtpDokNode);
            //Отправитель - НО (регион + промежуточная НО) записывается так, как было в взято из формата (кроме тегов)
            XmlUtil.CopyNode(infSoob.senderNode, "ОтпрНО", SvOtpDokNode);

            //ищем промежуточную НО для записи в квитанцию
            string[] parts = infSoob.idFile.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
            // Only 4-character parts count as codes; any other length gives "". For example,
            // 0801_2_9502_1_8712 gives 9502 here and 8712 below.
            string korotkoeRegion = parts[2].Length == 4 ? parts[2] : ""; //регион ("0801" в 0801_2_9502_1_8712)
            string prometNO = parts[4].Length == 4 ? parts[4] : "";       //промежуточная НО

            //если в качестве отправителя указан регион - вставляем соответствующий комментарий, иначе в качестве промежуточной - корот. регион;
            string noName = "";
            // НаимНО is filled from the reference only when the copied ОтпрНО lacks it, so an
            // existing name is kept.
            if (!string.IsNullOrEmpty(prometNO)) //промежуточная НО - есть
            {
                noName = getNONameByCode(prometNO);
                //Уточнение названия региона с 04- в соответствии с инструкцией по заполнению 
                XmlNode otprNO = SvOtpDokNode.SelectSingleNode("ОтпрНО");
                string s = "";
                try { s = XmlUtil.getAttrValue(otprNO, "НаимНО"); }
                catch { }
                if (string.IsNullOrEmpty(s)) XmlUtil.setAttrValue(otprNO, "НаимНО", noName);
            }
            // When the region differs from the intermediate code, the region's name replaces
            // noName for НОПром.
            if (!prometNO.Equals(korotkoeRegion) && !string.IsNullOrEmpty(korotkoeRegion))
                noName = getNONameByCode(korotkoeRegion);

            // НОПром is added only when a 4-character region code exists. Its КодНО is the region
            // code.
            if (!string.IsNullOrEmpty(korotkoeRegion))
            {
                //добавляется НО - промежуточная
                XmlNode NOProm = xml.CreateElement("НОПром");
                XmlUtil.setAttrValue(NOProm, "НаимНО", noName);
                XmlUtil.setAttrValue(NOProm, "КодНО", korotkoeRegion);

                docNode.AppendChild(NOProm);
            }
        }
    }
}
