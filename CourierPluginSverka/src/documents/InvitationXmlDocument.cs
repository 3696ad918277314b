/*
 * Invitation document with the base sverka XML layout plus a Роль attribute on the sverka node.
 * The attribute is written after the base period, codes and comment, and read back after the base
 * parse.
 */
using System;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using CourierPluginSverka.plugins;

namespace CourierPluginSverka.documents {
    public class InvitationXmlDocument : SverkaXmlDocBase {
        public const String ROLE_BUYER = "Покупатель";
        public const String ROLE_VENDOR = "Продавец";
        
        /// <summary>
        /// Written as is into Роль; ROLE_BUYER and ROLE_VENDOR are the two values the class
        /// declares for it.
        /// </summary>
        public string Role;
        public InvitationXmlDocument() : base() {
            knd = "9000000";
            formatVersion = "1.00";
            sverkaNodeName = "ПриглашениеКСверке";
            prefix = "SVERKA_INVITATION";
        }

        #region implementation
        protected override void fillSverkaNode()
        {
            base.fillSverkaNode();
            XmlUtil.setAttrValue(sverkaNode, "Роль", Role);
        }
        protected override void parseSverkaNode()
        {
            base.parseSverkaNode();
            Role = XmlUtil.getAttrValue(sverkaNode, "Роль");
        }
        #endregion
    }
}
