using Courier.NET.engine;
using Courier.NET.GUI;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{

    using Courier.NET.DB;
    using System.Windows.Forms;

    /// <summary>
    /// Прием НДФЛ6.2 ч.2
    /// </summary>    
    [CourierDocPlugin]
    public class EditFNSDocPlugin_Ndfl62 : EditFNSDocPlugin
    {
        private const string TAG_SPRAV_DOH = "СправДох";

        protected override void init()
        {
            base.init();
            code  = "1151100";
        }


        /// <summary>
        /// Lets the user drop all СправДох sections before viewing a large report.
        /// </summary>
        public override void view()
        {
            byte[] data = EditFNSDocPlugin_RSV.getContent(document);
            if (data == null) return;
            // если невозможно обработать фильтр, просто покажем как есть

            MemoryStream st = new MemoryStream(data);            
            XmlDocument xml = new XmlDocument();
            // The content is loaded as stored; a parse failure here is not caught.
            xml.Load(st);

            // а теперь найдем там нужный тег
            XmlNode forViewingXmlNode = xml.DocumentElement.SelectSingleNode("Документ/НДФЛ6.2");
            // Without an НДФЛ6.2 node or any СправДох node there is nothing to filter, so the file
            // is shown as is.
            if (forViewingXmlNode == null)
            {
                runContentLikeBase(data);
                return;
            }

            XmlNodeList persSvStrahList = forViewingXmlNode.SelectNodes(TAG_SPRAV_DOH);
            // если его нет или нечего фильтровать, так же отобразим как есть
            if (persSvStrahList.Count == 0)
            {
                runContentLikeBase(data);
                return;
            }

            // есть теги для фильтрации, покажем форму
            CourierPluginNalogPFR.standard_plugins.nalog534.Declaration.FilterNdfl62Form form
                = new CourierPluginNalogPFR.standard_plugins.nalog534.Declaration.FilterNdfl62Form();
            // If the filter form is cancelled nothing is shown.
            if (form.showFilterForm())
            {
                // у нас есть, что фильтровать, но хотят так:
                if (form.IsOnlyMain)
                {
                    // The list is queried again after each removal, so the loop ends once no
                    // СправДох child is left.
                    while (persSvStrahList.Count > 0)
                    {
                        forViewingXmlNode.RemoveChild(persSvStrahList[0]);
                        persSvStrahList = forViewingXmlNode.SelectNodes(TAG_SPRAV_DOH);
                    }
                    MemoryStream oSt = new MemoryStream();
                    xml.Save(oSt);
                    // The trimmed document is saved to memory and shown in place of the stored
                    // bytes, which stay unchanged.
                    data = oSt.ToArray();
                    runContentLikeBase(data);
                }
                else
                {
                    // пользователь захотел старые данные, идем в базовый метод
                    base.view();
                }
            }
        }
    }
}
