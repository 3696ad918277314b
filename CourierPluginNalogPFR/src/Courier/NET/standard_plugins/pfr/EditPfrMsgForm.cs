/*
 * Dialog for an informal letter with a list of attachments. OnLoad calls initGUI and, when a
 * Document is set, parses its content XML (or generates headers when the content is empty). It
 * then fills the fields and lists only attachments whose type matches getAttDocType. Added files
 * pass extraCheckAttachment and BeforeAttachmentAdded, and deleting an existing attachment only
 * queues it. OK runs extraCheck, then BeforeSubmit, and only after both pass writes the XML, the
 * letter body and the attachment changes; Cancel leaves the document untouched. Subclasses adjust
 * behaviour through the virtual hooks and the attType and filenameFilter fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace Courier.NET.standard_plugins.pfr
{
	/// <summary>
	/// Форма неформализованного сообщения (письма): получатель, тема, категория, текст и вложения.
	/// Без документа (Document == null) форма только собирает значения, их забирает плагин создания;
	/// с документом значения читаются из XML содержимого и по OK записываются обратно вместе с
	/// добавленными и удаленными вложениями.
	/// </summary>
	public class EditPfrMsgForm : Form
	{
		/// <summary>
		/// Элемент списка вложений: новый файл с диска или вложение документа
		/// </summary>
		private class AttItem
		{
			/// <summary>
			/// Exactly one field is set: FilePath for a file picked in this dialog, Attachment for
			/// one already in the document.
			/// </summary>
			public string FilePath;
			public CourierAttachment Attachment;

			/// <summary>
			/// The list box displays each item by this text, so a new file shows only its name, not
			/// its folder.
			/// </summary>
			public override string ToString()
			{
				return Attachment != null ? Attachment.FileName : Path.GetFileName(FilePath);
			}
		}

		private System.ComponentModel.IContainer components = null;

		public Panel panel1;
		public Label label1;
		public Label label2;
		public Label label3;
		public Label label4;
		public TextBox SubjectBox;
		public TextBox MsgTextBox;
		public ComboBox RcptBox;
		public ComboBox categoryComboBox;
		public ListBox attList;
		public Button addAttachmentBtn;
		public Button deleteAttachmentBtn;
		public Button okBtn;
		public Button cancelBtn;
		public LinkLabel faqLinkLabel;
		private Panel bottomPanel;
		private Panel attPanel;

		/// <summary>XML содержимого редактируемого документа</summary>
		protected XmlDocument xmlHeaders;
		/// <summary>Тип вложений, который получают добавленные файлы</summary>
		protected string attType = "письмоПриложение";
		/// <summary>Фильтр диалога выбора вложений</summary>
		protected string filenameFilter = "Все файлы|*.*";

		/// <summary>
		/// Existing attachments removed from the list; they are deleted from the document only in
		/// saveAttachments, after OK.
		/// </summary>
		private readonly List<CourierAttachment> deletedAttachments = new List<CourierAttachment>();
		private bool isDeleteAttEnabled = true;
		private string faqLink;

		/// <summary>Проверка файла перед добавлением во вложения; false - файл не добавляется</summary>
		public event Func<string, bool> BeforeAttachmentAdded;
		/// <summary>Проверки перед сохранением; исключение отменяет сохранение, его текст показывается</summary>
		public event Action BeforeSubmit;

		public CourierDocument Document { get; set; }

		/// <summary>Последний активный элемент ввода</summary>
		public Control LastActiveControl { get; set; }

		/// <summary>Страница справки (HELP ONLINE); ссылка видна, если задана</summary>
		public string FaqLink
		{
			get { return faqLink; }
			set
			{
				faqLink = value;
				faqLinkLabel.Visible = !String.IsNullOrEmpty(value);
			}
		}

		public bool IsDeleteAttEnabled
		{
			get { return isDeleteAttEnabled; }
			set
			{
				isDeleteAttEnabled = value;
				deleteAttachmentBtn.Enabled = value;
			}
		}

		public EditPfrMsgForm()
		{
			InitializeComponent();
		}

		public void setFileFilter(string filter)
		{
			filenameFilter = filter;
		}

		/// <summary>
		/// Вложения в списке: полные пути добавленных файлов и имена вложений документа
		/// </summary>
		public List<string> getAttachments()
		{
			List<string> res = new List<string>();
			foreach (AttItem it in attList.Items)
				res.Add(it.Attachment != null ? it.Attachment.FileName : it.FilePath);
			return res;
		}

		/// <summary>
		/// Runs in OnLoad before any document data is read.
		/// </summary>
		protected virtual void initGUI()
		{
			deleteAttachmentBtn.Enabled = isDeleteAttEnabled;
		}

		protected virtual bool extraCheck(out string err)
		{
			err = "";
			return true;
		}

		protected virtual bool extraCheckAttachment(FileInfo fi)
		{
			return true;
		}

		/// <summary>
		/// The same mapping filters existing attachments in OnLoad and types new ones in
		/// saveAttachments, so a saved file is listed again on reopen only if the type returned for
		/// its name matches the stored one.
		/// </summary>
		protected virtual string getAttDocType(string attFile)
		{
			return attType;
		}

		/// <summary>
		/// Заполнить поля из XML содержимого документа
		/// </summary>
		protected virtual void readDataFromXMLContent()
		{
			// A missing node leaves that field as the designer set it.
			XmlNode n = xmlHeaders.SelectSingleNode("/Сообщение/Документ/тема");
			if (n != null) SubjectBox.Text = n.InnerText;
			n = xmlHeaders.SelectSingleNode("/Сообщение/Документ/Содержимое");
			if (n != null) MsgTextBox.Text = n.InnerText;
			n = xmlHeaders.SelectSingleNode("/Сообщение/Документ/категорияПисьма");
			if (n != null)
			{
				// A category outside the fixed list is added first, because a drop-down list can
				// only select items it holds.
				if (!categoryComboBox.Items.Contains(n.InnerText))
					categoryComboBox.Items.Add(n.InnerText);
				categoryComboBox.SelectedItem = n.InnerText;
			}
		}

		/// <summary>
		/// Записать поля в XML содержимого и в файл письма
		/// </summary>
		protected virtual void updateXMLContent()
		{
			XmlNode docNode = xmlHeaders.SelectSingleNode("/Сообщение/Документ");
			Document.addXmlDocHeader(docNode, "тема", SubjectBox.Text.Trim(), true);
			Document.addXmlDocHeader(docNode, "Содержимое", MsgTextBox.Text.Trim(), true);
			// The category node is only overwritten here, never created.
			if (categoryComboBox.SelectedItem != null && docNode.SelectSingleNode("категорияПисьма") != null)
				docNode.SelectSingleNode("категорияПисьма").InnerText = categoryComboBox.SelectedItem.ToString();
			Document.updateDocContentXML(xmlHeaders);

			// The body is rebuilt from the untrimmed fields, unlike the trimmed XML values, and is
			// encoded with code page 1251 before being written under the document's id and file
			// name.
			byte[] body = Encoding.GetEncoding(1251).GetBytes(CreatePfrMsgPlugin.generateMessageBody(SubjectBox.Text,
				categoryComboBox.Text, MsgTextBox.Text));
			CourierEngine.Instance.getFileStore().writeFile(Document.Id, Document.filename, body);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (DesignMode)
				return;
			initGUI();
			if (Document == null)
				return;

			string content = Document.getDocContentXML();
			xmlHeaders = new XmlDocument();
			// Empty content means the document has no XML yet, so default headers are generated;
			// malformed content makes LoadXml throw out of OnLoad.
			if (!String.IsNullOrEmpty(content))
				xmlHeaders.LoadXml(content);
			else
				xmlHeaders = Document.generateXmlHeaders();
			readDataFromXMLContent();

			foreach (CourierAttachment att in Document.getAttachments())
				if (att.attDocType == getAttDocType(att.FileName))
					attList.Items.Add(new AttItem { Attachment = att });
		}

		private void addAttachmentBtn_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Multiselect = true;
				dlg.Filter = filenameFilter;
				dlg.Title = "Выберите файлы вложений";
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				foreach (string file in dlg.FileNames)
				{
					if (!extraCheckAttachment(new FileInfo(file)))
						continue;
					// Handlers run only for files the virtual check accepted; a rejected file is
					// skipped silently, and the same file can be added twice.
					if (!checkBeforeAttachmentAdded(file))
						continue;
					attList.Items.Add(new AttItem { FilePath = file });
				}
			}
		}

		private bool checkBeforeAttachmentAdded(string file)
		{
			if (BeforeAttachmentAdded == null)
				return true;
			// Each handler is called separately, because invoking a multicast Func returns only
			// the last handler's result; the first false rejects the file.
			foreach (Func<string, bool> h in BeforeAttachmentAdded.GetInvocationList())
				if (!h(file))
					return false;
			return true;
		}

		private void deleteAttachmentBtn_Click(object sender, EventArgs e)
		{
			if (!isDeleteAttEnabled)
				return;
			// Selected items are copied first, since removing from the list while enumerating
			// SelectedItems would change that collection.
			List<AttItem> sel = new List<AttItem>();
			foreach (AttItem it in attList.SelectedItems)
				sel.Add(it);
			foreach (AttItem it in sel)
			{
				if (it.Attachment != null)
					deletedAttachments.Add(it.Attachment);
				attList.Items.Remove(it);
			}
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			string err;
			if (!extraCheck(out err))
			{
				MessageBox.Show(this, err, "Ошибка заполнения формы", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try
			{
				// Any exception from a BeforeSubmit handler is shown as a form error and keeps the
				// dialog open.
				if (BeforeSubmit != null)
					BeforeSubmit();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Ошибка заполнения формы", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Without a Document nothing is written; the caller reads the fields after
			// DialogResult OK.
			if (Document != null)
			{
				updateXMLContent();
				saveAttachments();
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Редактирование: удалить убранные из списка вложения и вложить добавленные файлы
		/// </summary>
		private void saveAttachments()
		{
			// Deletions are applied before new files are attached. New files are read from disk
			// only now, so the stored bytes are those present when OK is pressed, and each file
			// gets a new dashless GUID.
			foreach (CourierAttachment att in deletedAttachments)
				att.delete();
			foreach (AttItem it in attList.Items)
			{
				if (it.Attachment != null)
					continue;
				Document.attachFile(Path.GetFileName(it.FilePath), File.ReadAllBytes(it.FilePath), getAttDocType(it.FilePath),
					TextUtils.getGUIDNoDashes(), true);
			}
		}

		private void faqLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (!String.IsNullOrEmpty(faqLink) && CourierEngine.Instance != null)
				((MelveLin.engine.GenericArmEngine)CourierEngine.Instance).performAction("HELP ONLINE " + faqLink);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// MsgTextBox is added to the form first. WinForms docks controls in reverse order, so the
		/// top and bottom panels take their edges and the text box fills the remaining space; the
		/// category list starts on its empty first entry.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.RcptBox = new ComboBox();
			this.SubjectBox = new TextBox();
			this.categoryComboBox = new ComboBox();
			this.MsgTextBox = new TextBox();
			this.attPanel = new Panel();
			this.attList = new ListBox();
			this.bottomPanel = new Panel();
			this.addAttachmentBtn = new Button();
			this.deleteAttachmentBtn = new Button();
			this.faqLinkLabel = new LinkLabel();
			this.okBtn = new Button();
			this.cancelBtn = new Button();
			this.panel1.SuspendLayout();
			this.attPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.RcptBox);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.SubjectBox);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.categoryComboBox);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(499, 95);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(3, 12);
			this.label1.Name = "label1";
			this.label1.Text = "Получатель";
			// 
			// RcptBox
			// 
			this.RcptBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.RcptBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.RcptBox.Location = new Point(85, 8);
			this.RcptBox.Name = "RcptBox";
			this.RcptBox.Size = new Size(404, 21);
			this.RcptBox.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(3, 40);
			this.label3.Name = "label3";
			this.label3.Text = "Тема";
			// 
			// SubjectBox
			// 
			this.SubjectBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.SubjectBox.Location = new Point(85, 37);
			this.SubjectBox.Name = "SubjectBox";
			this.SubjectBox.Size = new Size(404, 20);
			this.SubjectBox.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(3, 67);
			this.label2.Name = "label2";
			this.label2.Text = "Категория";
			// 
			// categoryComboBox
			// 
			this.categoryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.categoryComboBox.Items.AddRange(new object[] { "", "Ретроконверсия", "Администрирование", "Рассылка", "Рассылка СОС" });
			this.categoryComboBox.Location = new Point(85, 64);
			this.categoryComboBox.Name = "categoryComboBox";
			this.categoryComboBox.Size = new Size(176, 21);
			this.categoryComboBox.SelectedIndex = 0;
			this.categoryComboBox.TabIndex = 3;
			// 
			// MsgTextBox
			// 
			this.MsgTextBox.Dock = DockStyle.Fill;
			this.MsgTextBox.Multiline = true;
			this.MsgTextBox.Name = "MsgTextBox";
			this.MsgTextBox.ScrollBars = ScrollBars.Vertical;
			this.MsgTextBox.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.Dock = DockStyle.Top;
			this.label4.Name = "label4";
			this.label4.Size = new Size(499, 18);
			this.label4.Text = "Вложения";
			// 
			// attList
			// 
			this.attList.Dock = DockStyle.Fill;
			this.attList.IntegralHeight = false;
			this.attList.Name = "attList";
			this.attList.SelectionMode = SelectionMode.MultiExtended;
			this.attList.Size = new Size(499, 152);
			this.attList.TabIndex = 5;
			// 
			// attPanel
			// 
			this.attPanel.Controls.Add(this.attList);
			this.attPanel.Controls.Add(this.label4);
			this.attPanel.Dock = DockStyle.Bottom;
			this.attPanel.Name = "attPanel";
			this.attPanel.Size = new Size(499, 150);
			// 
			// addAttachmentBtn
			// 
			this.addAttachmentBtn.Location = new Point(3, 8);
			this.addAttachmentBtn.Name = "addAttachmentBtn";
			this.addAttachmentBtn.Size = new Size(85, 23);
			this.addAttachmentBtn.TabIndex = 6;
			this.addAttachmentBtn.Text = "Вложить...";
			this.addAttachmentBtn.Click += new EventHandler(this.addAttachmentBtn_Click);
			// 
			// deleteAttachmentBtn
			// 
			this.deleteAttachmentBtn.Location = new Point(94, 8);
			this.deleteAttachmentBtn.Name = "deleteAttachmentBtn";
			this.deleteAttachmentBtn.Size = new Size(85, 23);
			this.deleteAttachmentBtn.TabIndex = 7;
			this.deleteAttachmentBtn.Text = "Удалить";
			this.deleteAttachmentBtn.Click += new EventHandler(this.deleteAttachmentBtn_Click);
			// 
			// faqLinkLabel
			// 
			this.faqLinkLabel.AutoSize = true;
			this.faqLinkLabel.Location = new Point(190, 13);
			this.faqLinkLabel.Name = "faqLinkLabel";
			this.faqLinkLabel.Text = "Справка";
			this.faqLinkLabel.Visible = false;
			this.faqLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.faqLinkLabel_LinkClicked);
			// 
			// okBtn
			// 
			this.okBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.okBtn.Location = new Point(333, 8);
			this.okBtn.Name = "okBtn";
			this.okBtn.Size = new Size(75, 23);
			this.okBtn.TabIndex = 8;
			this.okBtn.Text = "OK";
			this.okBtn.Click += new EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cancelBtn.DialogResult = DialogResult.Cancel;
			this.cancelBtn.Location = new Point(414, 8);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new Size(75, 23);
			this.cancelBtn.TabIndex = 9;
			this.cancelBtn.Text = "Отмена";
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(this.addAttachmentBtn);
			this.bottomPanel.Controls.Add(this.deleteAttachmentBtn);
			this.bottomPanel.Controls.Add(this.faqLinkLabel);
			this.bottomPanel.Controls.Add(this.okBtn);
			this.bottomPanel.Controls.Add(this.cancelBtn);
			this.bottomPanel.Dock = DockStyle.Bottom;
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new Size(499, 38);
			// 
			// EditPfrMsgForm
			// 
			this.AcceptButton = null;
			this.CancelButton = this.cancelBtn;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(499, 457);
			this.Controls.Add(this.MsgTextBox);
			this.Controls.Add(this.attPanel);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.panel1);
			this.MinimizeBox = false;
			this.Name = "EditPfrMsgForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Неформализованное сообщение";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.attPanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			this.bottomPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
