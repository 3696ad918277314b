using System;
using MelveLin.engine;

namespace Courier.NET.engine
{
    /// <summary>
    /// Действие Courier.NET, описанное в XML действий (тег, заголовок, плагин); передается документным
    /// плагинам при выполнении
    /// </summary>
    public class CourierAction : GenericArmAction
    {
        public CourierAction()
        {
        }

        public CourierAction(MelveLin.GenericArmActions actionList) : base(actionList)
        {
        }

        public CourierAction(string actionTagName, string actionTitle, bool enabled, bool advertised)
            : base(actionTagName, actionTitle, enabled, advertised)
        {
        }
    }
}
