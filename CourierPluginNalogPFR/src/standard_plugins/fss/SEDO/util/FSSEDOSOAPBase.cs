using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    public abstract class FSSEDOSOAPBase : FSSSOAPBase
    {
        public const string XML_NS_FSS_INTEGR_SEDO_ARM_V01_NS = "http://www.fss.ru/integration/types/sedo/arm/v01";
        public const string XML_NS_FSS_INTEGR_SEDO_V01_NS = "http://www.fss.ru/integration/types/sedo/v01";
        public const string XML_NS_FSS_INTEGR_SIGNATURE_V01_NS = "urn:ru:fss:integration:types:signature:v01";
        public const string XML_NS_FSS_INTEGR_MCHD_V01_NS = "urn:ru:fss:integration:types:mchd:v01";
        
        /// <summary>
        /// Name of the request element inside Body; it is also returned as the content node name,
        /// so both must match.
        /// </summary>
        protected string SoapMethodName = "";


        /// <summary>
        /// Идентификатор взаимодействия, 1 ФСС==ФСС 2= ФСС=ЭДО 3=наш тип
        /// Подробнее на 15 стр. "Описание сервиса Основной профиль (ФСС-иные организации).pdf"
        /// </summary>
        public string InteractionType
        {
            get;
            set;
        }
        /// <summary>
        /// Тип сообщения.
        /// Подробнее на 16-17 стр. "Описание сервиса Основной профиль (ФСС-иные организации).pdf"
        /// </summary>
        public string MessageType
        {
            get;
            set;
        }

        protected FSSEDOSOAPBase()
        {
            
        }

        public override string getContentNodeName()
        {
            return this.SoapMethodName;
        }

        protected virtual string getContentNodeNS()
        {
            return XML_NS_FSS_INTEGR_SEDO_ARM_V01_NS;
        }
    }
}
