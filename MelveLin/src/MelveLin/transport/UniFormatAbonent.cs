/*
 * Describes one party of an exchange by identifier, type and department, with the known type
 * strings kept as constants. An instance is built with defaults, with explicit values, or from the
 * attributes of an XML node.
 */
using System.Xml;

namespace MelveLin.transport
{
    public class UniFormatAbonent
    {
        #region Известные типы абонентов
        public const string SUBJECT_TYPE_TAXPAYER = "налогоплательщик";
        /// <summary>
        /// Same value that UniContanerOld assigns for four-character identifiers.
        /// </summary>
        public const string SUBJECT_TYPE_TAXAGENCY = "налоговыйОрган";
        public const string SUBJECT_TYPE_SOS = "спецоператор";
        public const string SUBJECT_TYPE_UC = "доверенныйУЦ";
        public const string SUBJECT_TYPE_ABONENT_SED = "АбонентСЭД";
        public const string SUBJECT_TYPE_PFR = "ОрганПФР";
        public const string SUBJECT_TYPE_SF_CLIENT = "КлиентСФ";
        #endregion

        /// <summary>
        /// The default is an empty identifier of taxpayer type; departmentIdentifier stays null.
        /// </summary>
        public UniFormatAbonent()
        {
            subjectIdentifier = "";
            subjectType = SUBJECT_TYPE_TAXPAYER;
        }
        public UniFormatAbonent(string subjectIdentifier, string subjectType)
        {
            this.subjectIdentifier = subjectIdentifier;
            this.subjectType = subjectType;
        }

        public string subjectType { get; set; }
        public string subjectIdentifier { get; set; }
        public string departmentIdentifier { get; set; }

        /// <summary>
        /// Reads three attributes, and the default taxpayer type is replaced by whatever
        /// getAttrValue returns for типСубъекта.
        /// </summary>
        public static UniFormatAbonent fromXml(XmlNode node)
        {
            UniFormatAbonent res = new UniFormatAbonent();

            res.departmentIdentifier = util.XmlUtil.getAttrValue(node, "идентификаторПодразделения");
            res.subjectIdentifier = util.XmlUtil.getAttrValue(node, "идентификаторСубъекта");
            res.subjectType = util.XmlUtil.getAttrValue(node, "типСубъекта");

            return res;
        }

    }
}
