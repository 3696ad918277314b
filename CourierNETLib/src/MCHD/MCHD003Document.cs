using MelveLin.util;
using Courier.NET.GUI;
using System;
using System.IO;
using System.Xml;

namespace CourierNETLib.MCHD
{
    /// <summary>
    /// Класс, описывающий договор в схеме МЧД003 для отправки в ФНС
    /// </summary>
    public class MCHD003Document : AMCHDDocument
    {
        /// <summary>
        /// Выполняет разбор файла с доверенностью формата 003
        /// </summary>
        /// <param name="content">Содержимое файла МЧД</param>
        public MCHD003Document(byte[] content)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(new MemoryStream(content));

            // Searching with namespace "*" matches the tag in any namespace; any Передов element
            // marks the document as a subdelegation.
            IsPeredoverie = xml.GetElementsByTagName("Передов", "*").Count > 0;
            XmlNode baseInfo;
            if (IsPeredoverie)
            {
                baseInfo = xml.GetElementsByTagName("СвПереДовер", "*")[0];
            }
            else
            {
                baseInfo = xml.GetElementsByTagName("СвДов", "*")[0];
            }
            // Start and issue date both come from ДатаВыдДовер, so they are always equal for this
            // format.
            MCHDNumber = XmlUtil.getAttrValue(baseInfo, "НомДовер");
            NotaryDoverNumber = XmlUtil.getAttrValue(baseInfo, "НомРНДДовер");
            StartDate = parseDate(XmlUtil.getAttrValue(baseInfo, "ДатаВыдДовер"));
            IssueDate = parseDate(XmlUtil.getAttrValue(baseInfo, "ДатаВыдДовер"));
            EndDate = parseDate(XmlUtil.getAttrValue(baseInfo, "СрокДейст"));
            // In a second-level subdelegation the principals are read from СвДоверПерв, otherwise
            // from СвПередПолн.
            bool is2ndlevel = xml.GetElementsByTagName("СвДоверПерв", "*").Count > 0;
            string dovTag = IsPeredoverie 
                ? is2ndlevel ? "СвДоверПерв" : "СвПередПолн"
                : "СвДоверит";
            XmlNodeList doveritels = xml.GetElementsByTagName(dovTag, "*");
            foreach (XmlNode dovNode in doveritels)
            {
                // The person element is expected two levels below the principal node; unsupported
                // types return null and are skipped.
                ASvedOrgOrPerson dovInfo = getSvedOrgOrPerson(dovNode.FirstChild.FirstChild);
                if (dovInfo != null)
                    Doveritels.Add(dovInfo);
            }

            string predTag = IsPeredoverie ? "СвПолучПолн" : "СвУпПред";
            XmlNodeList predstavitels = xml.GetElementsByTagName(predTag, "*");
            foreach (XmlNode dovNode in predstavitels)
            {
                // Each representative block must contain Пред, otherwise the loop below throws on
                // null.
                XmlNode predNode = XmlUtil.getFirstSubnodeByTagLocalName(dovNode, "Пред");
                foreach (XmlNode peredNode in predNode.ChildNodes)
                {
                    ASvedOrgOrPerson dovInfo = getSvedOrgOrPerson(peredNode);
                    if (dovInfo != null)
                        Predstavitels.Add(dovInfo);
                }
            }

            // Rights keep document order: free-text rights first, then the names of coded rights,
            // for each СвПолн block.
            XmlNodeList permissionNodes = xml.GetElementsByTagName("СвПолн", "*");
            foreach (XmlNode permissions in permissionNodes)
            {
                System.Collections.Generic.List<XmlNode> textPermissions = XmlUtil.getSubnodesByLocalName(permissions, "ТекстПолн");
                foreach (XmlNode textNode in textPermissions)
                {
                    Rights.Add(textNode.InnerText);
                }
                textPermissions = XmlUtil.getSubnodesByLocalName(permissions, "МашПолн");
                foreach (XmlNode textNode in textPermissions)
                {
                    Rights.Add(XmlUtil.getAttrValue(textNode, "НаимПолн"));
                }

            }
        }

        /// <summary>
        /// Выполняет разбор юридического или физического лица из переданного узла XML
        /// </summary>
        /// <param name="dovNode">Узел с информацией о ЛИЦЕ</param>
        /// <returns>Разобранная информация. null, если тип субъекта не поддерживается</returns>
        public ASvedOrgOrPerson getSvedOrgOrPerson(XmlNode dovNode)
        {
            ASvedOrgOrPerson doverOrPredstavitel = null;
            switch (dovNode.LocalName)
            {
                case "РосОргДовер":
                    XmlNode svOrg = XmlUtil.getFirstSubnodeByTagLocalName(dovNode, "СвРосОрг");
                    // The organization data may sit in a nested СвРосОрг or straight on the
                    // principal node.
                    doverOrPredstavitel = svOrg != null ? new SvedOrg003(dovNode, svOrg) : new SvedOrg003(dovNode, dovNode);
                    break;
                case "СведОрг":
                    doverOrPredstavitel = new SvedOrg003(dovNode, dovNode);
                    break;
                case "ИПДовер":
                case "СведИП":
                case "СведФизЛ":
                case "СведФЛ":
                case "ФЛПерПолн":
                    doverOrPredstavitel = new SvedFL003(dovNode);
                    break;
                default:
                    // An unknown subject type only warns and returns null, so the import carries
                    // on without it.
                    CourierGUI.Instance.showWarningMessage("Импорт субъекта с типом " + dovNode.Name + " не реализован!");
                    break;
            }
            return doverOrPredstavitel;
        }

        private static string getFIO(XmlNode fioNode)
        {
            return (XmlUtil.getAttrValue(fioNode, "Фамилия") + " " + XmlUtil.getAttrValue(fioNode, "Имя") + " " + XmlUtil.getAttrValue(fioNode, "Отчество")).Trim();
        }
        /// <summary>
        /// Класс, описывающий юридическое лицо из документа МЧД формата 003
        /// </summary>
        public class SvedOrg003 : SvedOrg
        {
            /// <summary>
            /// Конструктор. Выполняет разбор указанного узла. Проверяет наличие узлов об организации и отдельном лице, выдавшем доверенность
            /// </summary>
            /// <param name="dovNode">Корневой узел, описывающий организацию в формате доверенности МЧД. В нем сведения об организации, отдельном лице и прочее</param>
            /// <param name="orgNode">Узел с данными об организации должен быть заранее известен</param>
            public SvedOrg003(XmlNode dovNode, XmlNode orgNode)
            {
                Name = XmlUtil.getAttrValue(orgNode, "НаимОрг");
                INN = XmlUtil.getAttrValue(orgNode, "ИННЮЛ");
                KPP = XmlUtil.getAttrValue(orgNode, "КПП");
                OGRN = XmlUtil.getAttrValue(orgNode, "ОГРН");
                // The person acting without a power of attorney is optional; if it is missing,
                // DovPerson stays an empty SvedFL.
                XmlNode svBezDov = XmlUtil.getFirstSubnodeByTagLocalName(dovNode, "ЛицоБезДов");
                if (svBezDov != null)
                {
                    XmlNode svFl = XmlUtil.getFirstSubnodeByTagLocalName(svBezDov, "СвФЛ");
                    if (svFl != null)
                    {
                        DovPerson = new SvedFL003(svFl);
                    }
                }
            }
        }

        /// <summary>
        /// Класс, содержащий информацию о физическом лице из документа МЧД формата 003
        /// </summary>
        public class SvedFL003 : SvedFL
        {
            /// <summary>
            /// Конструктор, выполняет разбор указанного узла
            /// </summary>
            /// <param name="node">Узел для разбора</param>
            public SvedFL003(XmlNode node)
            {
                INN = XmlUtil.getAttrValue(node, "ИННФЛ");
                SNILS = XmlUtil.getAttrValue(node, "СНИЛС");
                // INN and SNILS are attributes of the node itself, while the name is read from the
                // nested СведФЛ/ФИО.
                XmlNode svFlNode = XmlUtil.getFirstSubnodeByTagLocalName(node, "СведФЛ");
                XmlNode fio = XmlUtil.getFirstSubnodeByTagLocalName(svFlNode, "ФИО");
                Name = getFIO(fio);
            }
        }
    }
}
