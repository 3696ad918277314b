/*
 * Edits pension application messages with code "ЗаявлениеНП" in an EditPfrZayavPensForm titled for
 * editing, and gives such documents their own preview window titled as a pension application.
 */
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.DB;
using System.Runtime.CompilerServices;
using System.Resources;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
	[CourierDocPlugin]
	public class EditMsgZayavPensPlugin : PfrMsgEditPlugin
	{

		protected override void init()
		{
			base.init();
			code = "ЗаявлениеНП";
		}

		protected override EditPfrMsgForm createEditForm()
		{
			EditPfrZayavPensForm frm = new EditPfrZayavPensForm();
			frm.Text = "Редактирование заявления о назначении пенсии";
			return frm;
		}

		public override void view()
		{
			// Only documents with code ЗаявлениеНП get this preview; on a failed XSLT transform a
			// message box appears and the view form is never shown, otherwise the form navigates
			// to view.htm under TempPath.
			if (document.Code == "ЗаявлениеНП")
			{
				using (ViewDocForm view = new ViewDocForm())
				{
					view.Text = "Заявление о назначении пенсии";
					XmlDocument preview = getPreviewDocXMLContent();
					if (!XsltDocTransformer.transformDocument(preview.InnerXml, document, false))
					{
						MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
					}
					else
					{
						GenericArmGUI.navigate(view.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
						view.ShowDialog();
					}
				}
			}
			else
				base.view();
		}

	}
}
