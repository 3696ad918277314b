/*
 * Hosts the create/edit dialog for a document node: derived forms add fields, init() wires them
 * up, and loadFromXML/saveToXML move their values between the form and an XmlNode through
 * VisualComponentUtils. edit() is the usual entry: it fills the fields, shows the modal dialog,
 * and writes back only when the dialog returns OK. The OK button runs checkForm, then onOKPressed,
 * can store the content as a reusable template, and then closes the dialog. Templates are plain
 * files in formsStateDir, named by document type, code and version, so setFormsStateDir must run
 * before a template can be located.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Базовая форма создания/редактирования документа. Поля формы (ICourierVisualComponent)
	/// читаются из узла документа и пишутся в него по своим XmlTagName; по OK выполняются проверки
	/// полей (обязательность, шаблон, CustomCheck), затем customCheck() формы и onOKPressed().
	/// </summary>
	public partial class CourierDocumentBaseForm : Form
	{
		/// <summary>
		/// The form never reads or switches on this value itself; the constructor only sets EDIT as
		/// the default.
		/// </summary>
		public enum FormEditMode { NEW, EDIT, VIEW }

		/// <summary>
		/// Null until init() runs; the Engine property falls back to the shared instance in that
		/// case.
		/// </summary>
		private CourierEngine engine;
		private CourierDocument document;

		public string DocType { get; set; }
		public string DocCode { get; set; }
		public string DocVersion { get; set; }
		public string Description { get; set; }
		public string HelpPageURL { get; set; }
		/// <summary>Новый документ заполняется значениями последнего сохраненного</summary>
		public bool RememberLastContent { get; set; }
		/// <summary>Последние значения хранятся отдельно для каждой организации</summary>
		public bool RememberForAccount { get; set; }
		/// <summary>Разрешить сохранение формы с ошибками (после подтверждения)</summary>
		public bool AllowSavingIncorrectForm { get; set; }
		public FormEditMode EditMode { get; set; }
		/// <summary>Идет загрузка значений в поля (обработчики изменений не должны их перезаписывать)</summary>
		public bool IsFormLoading { get; set; }
		/// <summary>
		/// Stays null until setFormsStateDir runs; lastContentFileName returns null while it is
		/// null.
		/// </summary>
		public string formsStateDir { get; protected set; }

		public CourierDocumentBaseForm()
		{
			EditMode = FormEditMode.EDIT;
			InitializeComponent();
			// Lets the form receive keys before the focused field, so OnKeyDown can handle F12 and
			// F1 anywhere in the dialog.
			KeyPreview = true;
		}

		public CourierEngine Engine {
			get { return engine ?? CourierEngine.Instance; }
		}

		public CourierDocument Document {
			get { return document; }
			set { document = value; }
		}

		/// <summary>
		/// The engine has to be stored before the child controls are initialized, because derived
		/// overrides such as CourierExtDocForm.init read Engine right after this call.
		/// </summary>
		public virtual void init(CourierEngine engine)
		{
			this.engine = engine;
			VisualComponentUtils.initChildControls(this, this);
		}

		/// <summary>
		/// Каталог сохраненных значений форм (общий или организации)
		/// </summary>
		public void setFormsStateDir()
		{
			// Example: with RememberForAccount set and an organization whose Id is 42, the
			// directory is StartupPath\FormsState\42; otherwise every account shares FormsState.
			string dir = Path.Combine(Application.StartupPath, "FormsState");
			if (RememberForAccount && Engine != null && Engine.LocalOrganization != null)
				dir = Path.Combine(dir, Engine.LocalOrganization.Id.ToString());
			// Creates the directory if it is missing, so later template writes do not fail on a
			// missing path.
			Directory.CreateDirectory(dir);
			formsStateDir = dir;
		}

		public virtual void loadFromXML(XmlNode docNode)
		{
			// The flag lets change handlers that fire while values are restored skip their
			// auto-fill; the finally block clears it even if restoring throws.
			IsFormLoading = true;
			try {
				VisualComponentUtils.restoreControlsState(this, docNode);
			} finally {
				IsFormLoading = false;
			}
		}

		public virtual void saveToXML(XmlNode docNode)
		{
			VisualComponentUtils.saveControlsState(this, docNode);
		}

		/// <summary>
		/// Показать форму для узла документа; по OK значения записываются в узел
		/// </summary>
		public virtual bool edit(XmlNode node)
		{
			loadFromXML(node);
			// When the dialog is cancelled, the node keeps its original content because saveToXML
			// is never reached.
			if (ShowDialog() != DialogResult.OK) return false;
			saveToXML(node);
			return true;
		}

		/// <summary>
		/// Проверки полей формы; errors — сообщения через перевод строки
		/// </summary>
		public bool checkFields(out string errors)
		{
			return VisualComponentUtils.checkControls(this, out errors);
		}

		/// <summary>
		/// Есть ли в полях формы ошибки заполнения
		/// </summary>
		public bool HasErrors
		{
			// Runs every field check again on each read; customCheck() is not part of this result.
			get { string errors; return !checkFields(out errors); }
		}

		/// <summary>
		/// Полная проверка формы: поля, затем customCheck()
		/// </summary>
		public bool checkForm(bool showMessages)
		{
			string errors;
			if (!checkFields(out errors)) {
				// In silent mode any field error fails the check, even when
				// AllowSavingIncorrectForm is set.
				if (!showMessages) return false;
				if (!AllowSavingIncorrectForm) {
					MessageBox.Show(this, "Устраните следующие ошибки:\r\n" + errors, "Ошибка заполнения формы", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				if (MessageBox.Show(this, "В форме есть ошибки:\r\n" + errors + "\r\nСохранить форму с ошибками?", "Ошибка заполнения формы",
				                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
					return false;
			}
			// customCheck still decides the result after the user agrees to save a form that has
			// errors.
			return customCheck();
		}

		protected virtual bool customCheck()
		{
			return true;
		}

		protected virtual void onOKPressed()
		{
		}

		protected virtual void checkByXSD()
		{
			string errors;
			// customCheck runs only when the field checks pass; if it fails, errors is empty and
			// no message is shown here.
			if (checkFields(out errors) && customCheck())
				MessageBox.Show(this, "Ошибок не обнаружено", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else if (errors != "")
				MessageBox.Show(this, errors, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		protected virtual void showDocPreview()
		{
			showDocPreviewXML();
		}

		protected virtual void showDocPreviewXML()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Документ");
			doc.AppendChild(root);
			// Saves into a throwaway document, so the preview never changes the real document
			// node.
			saveToXML(root);
			using (Form f = new Form()) {
				f.Text = Text;
				f.Size = new Size(700, 500);
				TextBox tb = new TextBox();
				tb.Multiline = true;
				tb.ReadOnly = true;
				tb.ScrollBars = ScrollBars.Both;
				tb.Dock = DockStyle.Fill;
				// Reparsing the XML through XDocument gives indented text for display.
				tb.Text = System.Xml.Linq.XDocument.Parse(doc.OuterXml).ToString();
				f.Controls.Add(tb);
				f.ShowDialog(this);
			}
		}

		private string lastContentFileName()
		{
			if (Document == null || formsStateDir == null) return null;
			// Example: docType "A", Code "B", version "1" gives the file formsStateDir\A_B_1, with
			// no extension.
			return Path.Combine(formsStateDir, Document.docType + "_" + Document.Code + "_" + Document.version);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Failed checks leave the dialog open, because DialogResult is set only at the end of
			// this method.
			if (!checkForm(true)) return;
			onOKPressed();
			if (RememberLastContent) {
				// The template write ignores all errors, so a write failure never stops the dialog
				// from closing with OK.
				try {
					string fn = lastContentFileName();
					if (fn != null) {
						XmlDocument doc = new XmlDocument();
						XmlElement root = doc.CreateElement("Документ");
						doc.AppendChild(root);
						saveToXML(root);
						// Stores only the root's inner XML; openTemplate_Click wraps it in a new
						// root before restoring it.
						File.WriteAllText(fn, root.InnerXml);
					}
				} catch {
				}
			}
			DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void checkBtn_Click(object sender, EventArgs e)
		{
			checkByXSD();
		}

		private void previewBtn_Click(object sender, EventArgs e)
		{
			showDocPreview();
		}

		private void saveBtn_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog()) {
				dlg.Filter = "Файлы XML|*.xml";
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("Документ");
				doc.AppendChild(root);
				saveToXML(root);
				doc.Save(dlg.FileName);
			}
		}

		private void loadBtn_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog()) {
				dlg.Filter = "Файлы XML|*.xml";
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				XmlDocument doc = new XmlDocument();
				// Turns off the resolver, so loading does not fetch external resources referenced
				// from the chosen file.
				doc.XmlResolver = null;
				doc.Load(dlg.FileName);
				loadFromXML(doc.DocumentElement);
			}
		}

		private void openTemplate_Click(object sender, EventArgs e)
		{
			try {
				// Resolves the directory the first time it is needed, because these handlers can
				// run before anything else has set it.
				if (formsStateDir == null) setFormsStateDir();
				string fn = lastContentFileName();
				if (fn == null || !File.Exists(fn)) return;
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("Документ");
				doc.AppendChild(root);
				root.InnerXml = File.ReadAllText(fn);
				loadFromXML(root);
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void saveTemplate_Click(object sender, EventArgs e)
		{
			try {
				if (formsStateDir == null) setFormsStateDir();
				string fn = lastContentFileName();
				if (fn == null) return;
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("Документ");
				doc.AppendChild(root);
				saveToXML(root);
				File.WriteAllText(fn, root.InnerXml);
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// нижняя панель черная под стекло Aero; где его нет (Mono), она получает цвет формы
			if (!MelveLin.w7.W7Utils.isAeroGlassEnabled() && panel1.BackColor == Color.Black) panel1.BackColor = SystemColors.Control;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.F12) {
				checkByXSD();
				e.Handled = true;
			} else if (e.KeyCode == Keys.F1 && !String.IsNullOrEmpty(HelpPageURL) && Engine != null) {
				Engine.performAction("HELP ONLINE " + HelpPageURL);
				e.Handled = true;
			}
		}
	}
}
