/*
 * Views multi-position documents with code 1151111. view() reads the stored file through
 * getContent, which the НДФЛ6.2 plugin also uses, and opens FilterRsvForm when Документ/РасчетСВ
 * contains ПерсСвСтрахЛиц elements. Choosing only the main part removes all those elements and
 * shows the reduced XML through runContentLikeBase; otherwise the base view runs, and cancelling
 * the form shows nothing. Documents without that section or those elements are shown unfiltered.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using System;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{

	/// <summary>
	/// Прием многопозиционников 
	/// 1151111
	/// </summary>
	[CourierDocPlugin]
    public class EditFNSDocPlugin_RSV : EditFNSDocPlugin {
		protected override void init() {
			base.init();
			code = "1151111";
		}

        /// <summary>
        /// Returns null after showing an error dialog when the store read throws or yields no data,
        /// so callers simply return.
        /// </summary>
        public static byte[] getContent(CourierDocument document)
        {
            ICourierFilestore store = CourierEngine.Instance.getFileStore();
            try
            {
                byte[] data = store.readFile(document.Id, document.filename, false);
                if (data == null) throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
                return data;
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла", ex);
            }
            return null;
        }

		public override void view() {
            byte[] data = EditFNSDocPlugin_RSV.getContent(document);
			if (data == null) return;
            // если невозможно обработать фильтр, просто покажем как есть
			
			MemoryStream st = new MemoryStream(data);			
			XmlDocument xml = new XmlDocument();
			xml.Load(st);

			// а теперь найдем там нужный тег
			XmlNode RSV = xml.DocumentElement.SelectSingleNode("Документ/РасчетСВ");
			if (RSV == null) {
				runContentLikeBase(data);
				return;
			}

			XmlNodeList persSvStrahList = RSV.SelectNodes("ПерсСвСтрахЛиц");
			// если его нет или нечего фильтровать, так же отобразим как есть
			if (persSvStrahList.Count == 0) {
				runContentLikeBase(data);
				return;
			}

			// есть теги для фильтрации, покажем форму
			CourierPluginNalogPFR.standard_plugins.nalog534.Declaration.FilterRsvForm form 
				= new CourierPluginNalogPFR.standard_plugins.nalog534.Declaration.FilterRsvForm();
			if (form.showFilterForm()) {
				// пользователю что-то показывать - нужно изменить файл
				if (form.IsOnlyMain) {
					// The list is queried again after each removal, so the loop ends once no
					// ПерсСвСтрахЛиц child remains.
					while (persSvStrahList.Count > 0) {
						RSV.RemoveChild(persSvStrahList[0]);
						persSvStrahList = RSV.SelectNodes("ПерсСвСтрахЛиц");
					}
					MemoryStream oSt = new MemoryStream();
					// The edited document is saved back to bytes because runContentLikeBase takes
					// raw content.
					xml.Save(oSt);
					data = oSt.ToArray();
					runContentLikeBase(data);
				} else {
					// пользователь захотел старые данные, идем в базовый метод
					base.view();
				}
			}
		}
        /// <summary>
        /// Sample document whose РасчетСВ is empty; view() would show such a file unfiltered.
        /// </summary>
        string txt = "<?xml version='1.0' encoding='UTF-8'?>\r\n" +
            "<Файл ВерсФорм='5.03' ВерсПрог='a' ИдФайл='a' >\r\n" +
            "\t<Документ НомКорр='123' Период='21' ОтчетГод='2001' ПоМесту='112' КНД='1151111' ДатаДок='31.12.2000' КодНО='0000'>\r\n" +
            "\t\t<СвНП ОКВЭД='00' СрЧисл='123456' Тлф='a'>\r\n" +
            "\t\t\t<НПЮЛ ИННЮЛ='1000000000' КПП='100000000' НаимОрг='проверочный рсв для фильтрации злобной'>\r\n" +
            "\t\t\t\t<СвРеоргЮЛ ИННЮЛ='1000000000' ФормРеорг='1' КПП='100000000'/>\r\n" +
            "\t\t\t</НПЮЛ>\r\n" +
            "\t\t</СвНП>\r\n" +
            "\t\t<Подписант ПрПодп='1'>\r\n" +
            "\t\t\t<ФИО Фамилия='111' Отчество='222' Имя='333'/>\r\n" +
            "\t\t</Подписант>\r\n" +
            "\t\t<РасчетСВ>\r\n" +
            "\t\t\t\r\n" +
            "\t\t</РасчетСВ>\r\n" +
            "\t</Документ>\r\n" +
            "</Файл>\r\n";
	}
}
