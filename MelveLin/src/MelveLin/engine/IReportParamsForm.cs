using System.Collections.Generic;
using System.Xml;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин формы параметров (любой формы, с любой "нагрузкой")
    /// </summary>
    public interface IReportParamsForm
    {
        /// <summary>
        /// Словарь параметров
        /// </summary>
        Dictionary<string, object> Parameters { get; set; }

        /// <summary>
        /// Метод опроса параметров
        /// </summary>
        /// <param name="xmldesc"></param>
        /// <param name="verboseParamsNode"></param>
        /// <returns></returns>
        bool getParameters(XmlDocument xmldesc, XmlNode verboseParamsNode);
    }

    /// <summary>
    /// Плагин формы параметров (только с Cognos-овской "нагрузкой")
    /// </summary>
    public interface IReportParamsForm2
    {
        /// <summary>
        /// Вызывового окна выбора параметров
        /// </summary>
        /// <returns></returns>
        bool showParamsForm();
        /// <summary>
        /// Получение имени XSLT-файла с описанием Xml-данных, которые будут передаваться в Cognos
        /// </summary>
        /// <returns></returns>
        string getXsltFileName();

        /// <summary>
        /// Генерация Xml-данных и передача в Cognos
        /// </summary>
        /// <returns></returns>
        byte[] generateXmlData();
    }
}
