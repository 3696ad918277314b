/*
 * Provides the shared base form for ФССЭДО documents, which builds the transport XML through
 * generateTransportXml and passes it to the other plugins. Format checking sends the generated
 * bytes to the document's check plugin, cast to CheckFSSDocPlugin. The preview sends them to the
 * edit plugin, cast to FSSEDOEditPlugin. The raw XML view writes them to a temporary file.
 * Subclasses without their own layout stack labelled text boxes with field(), and they supply the
 * XML and any extra headers through the virtual members.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelveLin.engine;
using CourierNETLib.VisualComponents;
using Courier.NET.engine;

using MelveLin.GUI;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
	public class FSSEDOBaseDocForm : CourierDocumentBaseForm, IGeneratingTransportXml
	{
		private IContainer components = null;

		public FSSEDOBaseDocForm()
		{
			try {
				DocType = "ФССЭДО";
				DocCode = "BaseForm";
				// While plugins are still loading, the constructor leaves after setting the
				// document type and code, so no controls are built.
				if (GenericPluginsManager.pluginsLoadingInProgress) return;
				InitializeComponent();
				checkBtn.Enabled = previewBtn.Enabled = true;
				checkBtn.Visible = previewBtn.Visible = true;
			}
			catch {}

			InitializeComponent();
		}

		#region IGeneratingTransportXml Members

		/// <summary>
		/// Subclasses must override this, because both the checks and the previews call it.
		/// </summary>
		public virtual byte[] generateTransportXml() {
			throw new Exception("Не реализовано!");
		}

		#endregion

		/// <summary>
		/// Counts the rows that field() has placed so far, so that each new field goes on the next
		/// row.
		/// </summary>
		private int fieldRow = 0;

		/// <summary>
		/// Поле ввода с подписью слева, в следующей строке формы (формы сообщений без своего макета)
		/// </summary>
		protected CourierTextBox field(string title, string tag, int maxLength = 32767, bool readOnly = false)
		{
			// Rows are 30 pixels apart from a top of 36, so the third field (fieldRow 2) sits at y
			// = 96 and its label at 99.
			int y = 36 + fieldRow++ * 30;
			Controls.Add(new Label() { Text = title + ":", Location = new Point(12, y + 3), Size = new Size(230, 18) });
			CourierTextBox box = new CourierTextBox() { Location = new Point(250, y), Width = 290, MaxLength = maxLength, XmlTagName = tag, Description = title, ReadOnly = readOnly };
			Controls.Add(box);
			return box;
		}

		/// <summary>
		/// Дата поля (ДД.ММ.ГГГГ) в виде xsd:date; не разобранная - как введена
		/// </summary>
		protected static string xsdDate(CourierTextBox box)
		{
			DateTime date;
			// Text in day.month.year form becomes year-month-day with hyphens. Any other text,
			// including an empty one, is returned unchanged.
			return DateTime.TryParseExact(box.getValue(), "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.None, out date) ? date.ToString("yyyy-MM-dd") : box.getValue();
		}

		protected override void checkByXSD()
		{
			bool checked_ = checkByPlugin();
			// A success message appears only when the check passes; nothing is shown here on
			// failure.
			if (checked_) {
				CourierGUI.Instance.showMessage("Проверка по схеме не выявила ошибок.");
			}
		}

		protected override bool customCheck()
		{
			// The && short-circuit means the transport XML is generated only after the base checks
			// pass.
			if (!base.customCheck()) return false;

			return checkByPlugin();
		}

		protected bool checkByPlugin() {
			byte[] val = generateTransportXml();
			var plugin = Engine.PluginsManager.getCheckDocPlugin(Document) as CheckFSSDocPlugin;
			bool checked_ = plugin.check(val);

			return checked_;
		}

		protected override void showDocPreview()
		{
			byte[] val = generateTransportXml();
			var plugin = Engine.PluginsManager.getEditDocPlugin(Document) as FSSEDOEditPlugin;

			plugin.view(val);
		}

		public virtual string generateDescription()
		{
			// Uses the form's Description when it is non-empty, then the window Text, and an empty
			// string when both are missing.
			return (!string.IsNullOrEmpty(Description) ? Description : Text ?? "");
		}

		protected override void onOKPressed()
		{
			base.onOKPressed();
			// Runs after the base OK handling so the description reflects the final field values.
			Description = generateDescription();
		}

		protected override void showDocPreviewXML()
		{
			var val = generateTransportXml();
			// Every call writes the same tmp.xml in the temp folder, replacing the previous
			// preview, before opening it in the shell.
			var fileName = GenericArmEngine.TempPath + "/tmp.xml";
			System.IO.File.WriteAllBytes(fileName, val);
			GenericArmEngine.viewInShell(fileName);
		}

		/// <summary>
		/// Hook for subclasses to add document headers. The create plugin and the edit plugin both
		/// call it after the form is confirmed.
		/// </summary>
		public virtual void addExtraHeaders(XmlNode docXmlNode)
		{
			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			components = new Container();
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(800, 450);
			Text = "FSSEDOBaseDocForm";
		}

		#endregion

	}
}
