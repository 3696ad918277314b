/*
 * Filters Документ elements of 1151078 documents by an individual's ИНН. showFilterForm stores the
 * trimmed value entered in a dialog, and isTagNeeded keeps a node only when its first ПолучДох
 * child has an ИННФЛ attribute equal to that value.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using System.Windows.Forms;
using Courier.NET.DB;
using MelveLin.transport;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
    /// <summary>
    /// Плагин фильтрации xml документов 1151078 (НДФЛ)
    /// </summary>
    [CourierDocPlugin]
    public class XmlFilterNDFLDocPlugin : GenericDocPlugin, IXMLFilterPlugin
    {
    	/// <summary>
    	/// Stays empty until the dialog is confirmed with OK; compared by exact, case-sensitive
    	/// equality.
    	/// </summary>
    	private string innfl = "";
    
        protected override void init()
        {
            base.init();
            docType = "NALOG534NDFL";
            code = "1151078";
        }

        public virtual bool isTagFilterable(XmlNode node)
        {
            return node.Name == "Документ";
        }
        
        public bool showFilterForm()
        {
            using (XmlFilterNDFLForm mForm = new XmlFilterNDFLForm())
        	{
        		DialogResult res = mForm.ShowDialog();
        		if (res != DialogResult.OK)
        			return false;
                innfl = mForm.INNFLTextBox.Text.Trim();
        	}
        	return true;
        }
        
        public bool isTagNeeded( XmlNode node)
        {
        	try
        	{
				// Any exception, such as a missing ПолучДох child, excludes the node.
				string innvalue = XmlUtil.getAttrValue(XmlUtil.getFirstSubnodeByTag(node, "ПолучДох" ), "ИННФЛ");
				return innvalue == innfl;
        	}
        	catch { return false; }
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>() { "NALOGXML534" };
        }
    }
}
