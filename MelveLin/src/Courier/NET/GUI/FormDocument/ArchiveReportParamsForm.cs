/*
 * Lets the user choose, through checkboxes, what an archive export saves and how it lays out
 * folders. The public boxes are read by the caller after the form closes. Options that depend on
 * another are indented by 20 pixels, and the parent's CheckedChanged enables or disables them.
 */
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;

namespace Courier.NET.GUI.FormDocument
{
	/// <summary>
	/// Параметры выгрузки архива документов с отчетом: что сохранять и как раскладывать по каталогам
	/// </summary>
	public class ArchiveReportParamsForm : SimpleOKCancelForm
	{
		public CheckBox SaveAllChainBox;
		public CheckBox SaveTOCBox;
		public CheckBox SavePrintFormsBox;
		public CheckBox useIframeBox;
		public CheckBox SaveSignaturesBox;
		public CheckBox SaveAttachmentsBox;
		public CheckBox OrigAttNamesBox;
		public CheckBox CreateSubfoldersBox;
		public CheckBox ShortSubdirsCheckbox;

		public ArchiveReportParamsForm()
		{
			Text = "Параметры выгрузки архива";
			ClientSize = new Size(420, 320);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			FlowLayoutPanel p = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12), WrapContents = false };
			// All parent options start checked, so their dependent boxes start enabled, matching
			// the handlers attached below.
			SaveAllChainBox = add(p, "Сохранять всю цепочку документооборота", true, 0);
			SaveTOCBox = add(p, "Создавать оглавление (отчет со ссылками на файлы)", true, 0);
			SavePrintFormsBox = add(p, "Сохранять печатные формы", true, 0);
			useIframeBox = add(p, "Показывать печатные формы внутри оглавления", false, 20);
			SaveSignaturesBox = add(p, "Сохранять файлы подписей", true, 0);
			SaveAttachmentsBox = add(p, "Сохранять вложения", true, 0);
			OrigAttNamesBox = add(p, "Исходные имена файлов вложений", false, 20);
			CreateSubfoldersBox = add(p, "Отдельный подкаталог для каждого документа", true, 0);
			ShortSubdirsCheckbox = add(p, "Короткие имена подкаталогов", false, 20);
			// These handlers only switch Enabled and keep the dependent box's Checked value, so
			// the caller sees that value even when the box is disabled.
			SavePrintFormsBox.CheckedChanged += (s, e) => useIframeBox.Enabled = SavePrintFormsBox.Checked;
			SaveAttachmentsBox.CheckedChanged += (s, e) => OrigAttNamesBox.Enabled = SaveAttachmentsBox.Checked;
			CreateSubfoldersBox.CheckedChanged += (s, e) => ShortSubdirsCheckbox.Enabled = CreateSubfoldersBox.Checked;
			Controls.Add(p);
			// Brought to the front so docking lays it out after any controls the base form already
			// added, and the Fill panel takes only the space they leave.
			p.BringToFront();
		}

		private static CheckBox add(FlowLayoutPanel p, string text, bool value, int indent)
		{
			// The left margin carries the indent, and AutoSize lets long captions fit in the
			// top-down flow, which does not wrap.
			CheckBox cb = new CheckBox() { Text = text, Checked = value, AutoSize = true, Margin = new Padding(indent, 3, 3, 3) };
			p.Controls.Add(cb);
			return cb;
		}
	}
}
