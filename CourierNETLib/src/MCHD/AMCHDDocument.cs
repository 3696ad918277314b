using MelveLin.util;
using System;
using System.Collections.Generic;

namespace CourierNETLib.MCHD
{
    /// <summary>
    /// Базовый класс для документа МЧД, выпущенного ФНС или ФСС
    /// </summary>
    public abstract class AMCHDDocument
    {
        /// <summary>
        /// Список прав, передоверенных представителю доверенности
        /// </summary>
        public List<string> Rights { get; set; } = new List<string>();

        /// <summary>
        /// Номер МЧД
        /// </summary>
        public string MCHDNumber { get; set; }

        /// <summary>
        /// Перечень лиц, выдавших эту доверенность
        /// </summary>
        public List<ASvedOrgOrPerson> Doveritels { get; set; } = new List<ASvedOrgOrPerson>();

        /// <summary>
        /// Перечень лиц, получивших эту доверенность
        /// </summary>
        public List<ASvedOrgOrPerson> Predstavitels { get; set; } = new List<ASvedOrgOrPerson>();

        /// <summary>
        /// Вид субъекта, выдавшего данную доверенность
        /// </summary>
        public enum SvedOrgOrPersonTypes
        {
            /// <summary>
            /// Юридическое лицо
            /// </summary>
            UL,
            /// <summary>
            /// Физическое лицо
            /// </summary>
            FL
        }

        /// <summary>
        /// Базовый класс для классов, описывающих юридическое и физическое лицо
        /// </summary>
        public abstract class ASvedOrgOrPerson
        {
            /// <summary>
            /// Вид субъекта, данные о ней - юридическое или физическое лицо
            /// </summary>
            public SvedOrgOrPersonTypes SvedType { get; set; }
            /// <summary>
            /// Наименованте юрисдицкого лца или ФИО физического лица
            /// </summary>
            public string Name { get; set; } = "";
            /// <summary>
            /// ИНН
            /// </summary>
            public string INN { get; set; } = "";
            /// <summary>
            /// КПП
            /// </summary>
            public string KPP { get; set; } = "";
            /// <summary>
            /// Номер ОГРН
            /// </summary>
            public string OGRN { get; set; } = "";
            /// <summary>
            /// Номер СНИЛS
            /// </summary>
            public string SNILS { get; set; } = "";
        }

        /// <summary>
        /// Сведения о юридическом лице
        /// </summary>
        public class SvedOrg : ASvedOrgOrPerson
        {
            /// <summary>
            /// Сведения о конкретном човеке, который непосредстенно выдал доверенность
            /// </summary>
            public SvedFL DovPerson { get; set; } = new SvedFL();

            /// <summary>
            /// Конструктор
            /// </summary>
            public SvedOrg()
            {
                // The UL or FL type is set in the constructor, so subclasses get it without
                // setting it themselves.
                SvedType = SvedOrgOrPersonTypes.UL;
            }
        }

        /// <summary>
        /// Сведения о физическом лице
        /// </summary>
        public class SvedFL : ASvedOrgOrPerson
        {
            /// <summary>
            /// Конструктор
            /// </summary>
            public SvedFL() 
            {
                // As with SvedOrg, the type is fixed when the object is built.
                SvedType = SvedOrgOrPersonTypes.FL; 
            }
        }

        /// <summary>
        /// Дата начала действия доверенности
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Дата окончания действия доверенности. null, если окончание не обозначено
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Дата выдачи доверенности
        /// </summary>
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// Номер нотариальной доверенности для проверки на сайте нотариата. Не имеет смысла в отношении МЧД от ФНС
        /// </summary>
        public string NotaryDoverNumber { get; set; }

        /// <summary>
        /// Является ли МЧД передоверьем
        /// </summary>
        public bool IsPeredoverie { get; set; }
        /// <summary>
        /// The invariant en-US culture keeps date parsing independent of the user's regional
        /// settings.
        /// </summary>
        protected static System.Globalization.CultureInfo nfi = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// Выполняет разбор даты, представленной в формате YYYY-MM-DD
        /// </summary>
        /// <param name="dateStr">Дата в выбранном формате</param>
        /// <returns>Результат разбора</returns>
        public static DateTime? parseDate(string dateStr)
        {
            // Null or empty gives null, meaning the date is not set; any other text must match
            // yyyy-MM-dd exactly, or ParseExact throws FormatException.
            if (string.IsNullOrEmpty(dateStr))
                return null;
            else
                return DateTime.ParseExact(dateStr, "yyyy-MM-dd", nfi);
        }
    }
}
