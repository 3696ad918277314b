/*
 * Validates the edited content with the check plugin the engine selects for the current document,
 * under a progress form that is hidden afterwards whatever happens. A passing check collapses the
 * error pane; a failing one opens it with the plugin's error list; any exception is reported and
 * counts as failure.
 */
using System;
using System.Windows.Forms;
using MelveLin;
using MelveLin.GUI;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.JK;

namespace CourierPluginNalogPFR {
    /// <summary>
    /// Форма для редактирования формализованного документа, с поддержкой проверки XSD
    /// </summary>
    public partial class EditNalogDocForm : EditTextForm {
    	public override bool checkDocument(byte[] content) {
    		GenericArmGUI.showProgressForm("Проверка документа...");
			try {
				Courier.NET.engine.ICheckDocPlugin plugin = Courier.NET.engine.CourierEngine.Instance.PluginsManager.getCheckDocPlugin(doc);
				bool res = plugin.check(content);
				splitContainer1.Panel2Collapsed = res;
				if (res) return true;
				fillErrorsList(plugin.getErrorList());
		        
			}catch(Exception ex) {
				GenericArmGUI.getInstance().showErrorMessage("Общая ошибка проверки документа", ex);
		        return false;
		    }
			finally {
				GenericArmGUI.hideProgressForm();				
			}
			return false;
    	}
    	
    }
}
