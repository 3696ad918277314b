/*
 * Persists documents in DOCS (joined with DOC_TYPES) and keeps their dependent rows and files
 * consistent. A new document is usually prepared with init or setDocType and then written by
 * insert, which resolves the type id, fills the GUID and dates, and marks the document as the
 * original of its chain. After that, state changes write single columns, and the headers
 * dictionary is flushed on insert and update. Writing content XML rebuilds DOC_HEADERS from the
 * XML document node. Attachments go through CourierAttachment and the filestore, keyed by document
 * Id. Locks are DOC_BLOCKING rows tagged with "login@machine", and deleteWithDependencies removes
 * everything keyed by the document before the DOCS row.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.DB;

namespace Courier.NET.DB
{
	/// <summary>
	/// Документ: запись таблицы DOCS (с типом из DOC_TYPES), его заголовки (DOC_HEADERS и XML содержимого),
	/// история (DOC_HISTORY), вложения (DOC_ATTACHMENTS), подписи (DOC_SIGNATURES) и файл в хранилище.
	/// </summary>
	public partial class CourierDocument : AGenericDBRecord
	{
		/// <summary>
		/// Расширенные состояния документа (DOC_EXT_STATE может хранить несколько через пробел)
		/// </summary>
		public enum DocumentExtendedState { NONE, UNREAD, PENDING, DELIVERED, CONFIRMED, ACCEPTED, REJECTED, ERROR, ANSWER, CANCELLED }

		/// <summary>
		/// getDocumentXmlNode joins these names into the path "/Сообщение/Документ", and
		/// generateXmlHeaders uses them to build the same shape.
		/// </summary>
		public const string XML_ROOT = "Сообщение";
		public const string XML_INFO = "Инфо";
		public const string XML_DOC = "Документ";

		/// <summary>
		/// Cached abonents for sender and recipient, reloaded when the matching id no longer equals
		/// the cached record's Id.
		/// </summary>
		private CourierAbonent senderAbn;
		private CourierAbonent recipientAbn;

		public CourierDocument() { }


		protected override string TableName { get { return "DOCS"; } }
		protected override string IdColumn { get { return "DOC_ID"; } }
		/// <summary>
		/// The LEFT OUTER JOIN keeps documents whose type row is missing; their DT_ fields are then
		/// read as null.
		/// </summary>
		protected override string SelectQuery { get { return "SELECT * FROM DOCS LEFT OUTER JOIN DOC_TYPES ON DOC_TYPE_ID=DT_ID"; } }

		#region поля
		public string GUID { get; set; }
		public string filename { get; set; }
		public string docType { get; set; }
		public string Code { get; set; }
		public string version { get; set; }
		public string description { get; set; }
		public bool isIncoming { get; set; }
		public string state { get; set; }
		public string extState { get; set; }
		public int? typeId { get; set; }
		public int? groupId { get; set; }
		public int senderAbnId { get; set; }
		public int receiverAbnId { get; set; }
		public int? relatedDocId { get; set; }
		public int? relatedOriginalDocId { get; set; }
		public DateTime? createDate { get; set; }
		public DateTime? transferDate { get; set; }
		public DateTime? confirmDate { get; set; }
		public DateTime? signDate { get; set; }
		public DateTime? lastEditedDate { get; set; }
		public bool isServiceMessage { get; set; }
		public bool isArchived { get; set; }
		public bool isPurged { get; set; }
		public bool hasAttachments { get; set; }
		public int PriorityGroup { get; set; }

		/// <summary>
		/// Заголовки, записываемые в DOC_HEADERS при insert/update
		/// </summary>
		public Dictionary<string, string> headers = new Dictionary<string, string>();

		public CourierAbonent sender
		{
			get
			{
				// Assigning a new senderAbnId invalidates the cache on the next read because the
				// Id comparison fails.
				if (senderAbn == null || senderAbn.Id != senderAbnId) senderAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", senderAbnId);
				return senderAbn;
			}
		}

		public CourierAbonent recipient
		{
			get
			{
				if (recipientAbn == null || recipientAbn.Id != receiverAbnId) recipientAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", receiverAbnId);
				return recipientAbn;
			}
		}

		public CourierAbonent getSender() { return sender; }
		public CourierAbonent getRecipient() { return recipient; }

		/// <summary>
		/// Противоположная сторона для локальной организации
		/// </summary>
		public CourierAbonent getContragent()
		{
			// For an incoming document the other party is the sender; otherwise it is the
			// recipient.
			return isIncoming ? sender : recipient;
		}

		protected override void readFields()
		{
			base.readFields();
			GUID = fieldStr("DOC_GUID");
			filename = fieldStr("DOC_FILENAME");
			description = fieldStr("DOC_DESCRIPTION");
			typeId = fieldInt("DOC_TYPE_ID");
			docType = fieldStr("DT_TYPE");
			Code = fieldStr("DT_CODE");
			version = fieldStr("DT_VERSION");
			isIncoming = fieldBool("DOC_INCOMING");
			state = fieldStr("DOC_STATE");
			// extState is never null after a read, so the token checks below can split it
			// directly.
			extState = fieldStr("DOC_EXT_STATE") ?? "";
			groupId = fieldInt("DOC_GROUP_ID");
			senderAbnId = fieldInt("DOC_SENDER_ABN_ID") ?? 0;
			receiverAbnId = fieldInt("DOC_RECIPIENT_ABN_ID") ?? 0;
			relatedDocId = fieldInt("DOC_REL_DOC_ID");
			relatedOriginalDocId = fieldInt("DOC_ORIG_REL_DOC_ID");
			createDate = fieldDate("DOC_CREATE_DATE");
			transferDate = fieldDate("DOC_TRANSFER_DATE");
			confirmDate = fieldDate("DOC_CONFIRM_DATE");
			signDate = fieldDate("DOC_SIGN_DATE");
			lastEditedDate = fieldDate("DOC_LAST_EDITED_DATE");
			isServiceMessage = fieldBool("DOC_SERVICE_MSG");
			isArchived = fieldBool("DOC_ARCHIVED");
			isPurged = fieldBool("DOC_PURGED");
			hasAttachments = fieldBool("DOC_HAS_ATTACHMENTS");
			PriorityGroup = fieldInt("DOC_PRIORITY_GROUP") ?? 0;
			// The plugin is cleared because the reloaded type may need a different plugin.
			resetDocPlugin();
		}

		/// <summary>
		/// Значение поля строки выборки (в том числе присоединенного заголовка) строкой; пустое (NULL, нет поля) - ""
		/// </summary>
		public string getDBField(string name)
		{
			// Returns the value converted with Convert.ToString, which turns a null value into an
			// empty string.
			return Convert.ToString(field(name));
		}
		#endregion

		#region создание и запись
		public void init(string docType, string code, string version, string filename, string description, int senderAbnId, int receiverAbnId, string state)
		{
			// Setting id to 0 and typeId to null makes insert treat this as a new document and
			// look up or add its type.
			id = 0;
			this.docType = docType;
			this.Code = code;
			this.version = version;
			this.filename = filename;
			this.description = description;
			this.senderAbnId = senderAbnId;
			this.receiverAbnId = receiverAbnId;
			this.state = state;
			this.extState = "";
			this.GUID = Guid.NewGuid().ToString("N").ToUpper();
			this.createDate = DateTime.Now;
			this.lastEditedDate = this.createDate;
			this.typeId = null;
			headers.Clear();
		}

		public void setDocType(string docType, string code)
		{
			// Keeps the current version, or an empty one if none is set.
			setDocType(docType, code, version ?? "");
		}

		public void setDocType(string docType, string code, string version)
		{
			this.docType = docType;
			this.Code = code;
			this.version = version;
			this.typeId = getDocType(docType, code, version);
		}

		/// <summary>
		/// Ид типа документа в DOC_TYPES; тип добавляется, если его нет
		/// </summary>
		public int getDocType(string docType, string code, string version)
		{
			docType = docType ?? ""; code = code ?? ""; version = version ?? "";
			// MIN returns the smallest id when duplicate type rows exist. If the lookup returns
			// null, a new type row is inserted and its key returned.
			object o = executeScalar("SELECT MIN(DT_ID) FROM DOC_TYPES WHERE DT_TYPE=@param1 AND DT_CODE=@param2 AND DT_VERSION=@param3", docType, code, version);
			if (o != null) return Convert.ToInt32(o);
			return executeInsert("INSERT INTO DOC_TYPES (DT_TYPE, DT_CODE, DT_VERSION) VALUES (@param1, @param2, @param3)", docType, code, version);
		}

		/// <summary>
		/// Добавить документ в БД; возвращает его Id
		/// </summary>
		public int insert()
		{
			// Defaults are filled only when unset: type from DOC_TYPES, new GUID, current time as
			// creation date, and creation date as last edit date.
			if (typeId == null) typeId = getDocType(docType, Code, version);
			if (String.IsNullOrEmpty(GUID)) GUID = Guid.NewGuid().ToString("N").ToUpper();
			if (createDate == null) createDate = DateTime.Now;
			if (lastEditedDate == null) lastEditedDate = createDate;
			id = executeInsert("INSERT INTO DOCS (DOC_GUID, DOC_TYPE_ID, DOC_FILENAME, DOC_DESCRIPTION, DOC_SENDER_ABN_ID, DOC_RECIPIENT_ABN_ID, " +
				"DOC_STATE, DOC_EXT_STATE, DOC_INCOMING, DOC_CREATE_DATE, DOC_TRANSFER_DATE, DOC_CONFIRM_DATE, DOC_SIGN_DATE, DOC_LAST_EDITED_DATE, " +
				"DOC_REL_DOC_ID, DOC_ORIG_REL_DOC_ID, DOC_GROUP_ID, DOC_SERVICE_MSG, DOC_ARCHIVED, DOC_PURGED, DOC_HAS_ATTACHMENTS, DOC_PRIORITY_GROUP) " +
				"VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7, @param8, @param9, @param10, @param11, @param12, @param13, @param14, " +
				"@param15, @param16, @param17, @param18, @param19, @param20, @param21, @param22)",
				GUID, typeId, filename ?? "", description ?? "", senderAbnId, receiverAbnId,
				state ?? "", extState ?? "", isIncoming, dbValue(createDate), dbValue(transferDate), dbValue(confirmDate), dbValue(signDate), dbValue(lastEditedDate),
				dbValue(relatedDocId), dbValue(relatedOriginalDocId), dbValue(groupId), isServiceMessage, isArchived, isPurged, hasAttachments, PriorityGroup);
			// документ, не связанный с другим, - исходный в своей цепочке документооборота: его исходный - он сам
			if (relatedOriginalDocId == null)
			{
				relatedOriginalDocId = id;
				// A second statement is needed because the new key is known only after the INSERT
				// has run.
				executeNonQuery("UPDATE DOCS SET DOC_ORIG_REL_DOC_ID=@param1 WHERE DOC_ID=@param1", id);
			}
			// Headers are written after id is assigned so that their rows point at the new
			// document.
			saveHeaders();
			return id;
		}

		/// <summary>
		/// Записать поля документа в БД
		/// </summary>
		public bool update()
		{
			if (typeId == null) typeId = getDocType(docType, Code, version);
			// DOC_CREATE_DATE is not in the UPDATE, so the creation date is kept. lastEditedDate
			// is moved to now, which isDocStateChanged later compares against.
			lastEditedDate = DateTime.Now;
			executeNonQuery("UPDATE DOCS SET DOC_GUID=@param1, DOC_TYPE_ID=@param2, DOC_FILENAME=@param3, DOC_DESCRIPTION=@param4, DOC_SENDER_ABN_ID=@param5, " +
				"DOC_RECIPIENT_ABN_ID=@param6, DOC_STATE=@param7, DOC_EXT_STATE=@param8, DOC_INCOMING=@param9, DOC_TRANSFER_DATE=@param10, DOC_CONFIRM_DATE=@param11, " +
				"DOC_SIGN_DATE=@param12, DOC_LAST_EDITED_DATE=@param13, DOC_REL_DOC_ID=@param14, DOC_ORIG_REL_DOC_ID=@param15, DOC_GROUP_ID=@param16, " +
				"DOC_SERVICE_MSG=@param17, DOC_ARCHIVED=@param18, DOC_PURGED=@param19, DOC_HAS_ATTACHMENTS=@param20, DOC_PRIORITY_GROUP=@param21 WHERE DOC_ID=@param22",
				GUID ?? "", typeId, filename ?? "", description ?? "", senderAbnId, receiverAbnId, state ?? "", extState ?? "", isIncoming,
				dbValue(transferDate), dbValue(confirmDate), dbValue(signDate), lastEditedDate, dbValue(relatedDocId), dbValue(relatedOriginalDocId), dbValue(groupId),
				isServiceMessage, isArchived, isPurged, hasAttachments, PriorityGroup, Id);
			saveHeaders();
			return true;
		}

		private void saveHeaders()
		{
			// Each entry is written through writeHeader, which updates an existing row or inserts
			// a missing one.
			foreach (KeyValuePair<string, string> h in headers)
				writeHeader(h.Key, h.Value);
		}

		/// <summary>
		/// Удалить запись документа (файлы и зависимые записи остаются, см. deleteWithDependencies)
		/// </summary>
		public override void delete()
		{
			// Replaces the base delete with a plain DOCS delete by DOC_ID.
			executeNonQuery("DELETE FROM DOCS WHERE DOC_ID=@param1", Id);
		}

		/// <summary>
		/// Удалить документ с заголовками, историей, вложениями, подписями и файлами
		/// </summary>
		public void deleteWithDependencies()
		{
			// Dependents go first: signatures, attachments (which remove their own files and
			// signatures), headers, history, locks, then the document's files. The DOCS row is
			// deleted last. When no filestore is current, files are left in place.
			deleteAllSignatures();
			deleteAllAttachments();
			executeNonQuery("DELETE FROM DOC_HEADERS WHERE HEADER_DOC_ID=@param1", Id);
			executeNonQuery("DELETE FROM DOC_HISTORY WHERE DH_DOC_ID=@param1", Id);
			executeNonQuery("DELETE FROM DOC_BLOCKING WHERE DB_DOC_ID=@param1", Id);
			ICourierFilestore fs = CourierFilestore.Current;
			if (fs != null) fs.deleteFiles(Id);
			delete();
		}
		#endregion

		#region состояния
		public void updateDocState(string newState)
		{
			state = newState;
			// Only DOC_STATE is written; lastEditedDate stays the same.
			executeNonQuery("UPDATE DOCS SET DOC_STATE=@param1 WHERE DOC_ID=@param2", newState ?? "", Id);
		}

		public void updateDocState(string newState, string newExtState)
		{
			state = newState;
			extState = newExtState ?? "";
			executeNonQuery("UPDATE DOCS SET DOC_STATE=@param1, DOC_EXT_STATE=@param2 WHERE DOC_ID=@param3", newState ?? "", extState, Id);
		}

		/// <summary>
		/// Сменить состояние и проставить текущую дату в поле dateColumn (DOC_TRANSFER_DATE, DOC_LAST_EDITED_DATE...)
		/// </summary>
		public void updateDocStateWithDate(string newState, string dateColumn)
		{
			DateTime now = DateTime.Now;
			state = newState;
			// A null dateColumn throws NullReferenceException. Upper-casing accepts any letter
			// case, and only the four names in the switch ever reach the SQL text. Example:
			// "doc_sign_date" sets signDate and writes "DOC_SIGN_DATE=@param2".
			switch (dateColumn.ToUpper())
			{
				case "DOC_TRANSFER_DATE": transferDate = now; break;
				case "DOC_CONFIRM_DATE": confirmDate = now; break;
				case "DOC_SIGN_DATE": signDate = now; break;
				case "DOC_LAST_EDITED_DATE": lastEditedDate = now; break;
				default: throw new ArgumentException("Неизвестное поле даты документа: " + dateColumn);
			}
			executeNonQuery("UPDATE DOCS SET DOC_STATE=@param1, " + dateColumn.ToUpper() + "=@param2 WHERE DOC_ID=@param3", newState ?? "", now, Id);
		}

		public void updateDocStateAndLastEditedDate(string newState)
		{
			updateDocStateWithDate(newState, "DOC_LAST_EDITED_DATE");
		}

		public void updateDocExtState(string newExtState)
		{
			extState = newExtState ?? "";
			// A null state is stored as an empty string, in memory and in the column.
			executeNonQuery("UPDATE DOCS SET DOC_EXT_STATE=@param1 WHERE DOC_ID=@param2", extState, Id);
		}

		/// <summary>
		/// Сменить расширенное состояние, только если приоритет нового не ниже текущего.
		/// </summary>
		/// <returns>true, если состояние сменилось</returns>
		public bool updateExtStateByPriority(string newExtState, Func<string, int> getPriority) { return updateExtStateByPriority(newExtState, getPriority, false); }

		public bool updateExtStateByPriority(string newExtState, Func<string, int> getPriority, bool saveToDB)
		{
			string current = extState ?? "";
			// An empty current state accepts anything, and equal priority replaces the state.
			// Example: if the caller ranks DELIVERED 3 and PENDING 2, going from DELIVERED to
			// PENDING returns false and nothing changes.
			if (current != "" && getPriority(newExtState) < getPriority(current))
				return false;
			// Without saveToDB only the in-memory value changes; the three-argument overload
			// called with false behaves the same.
			if (saveToDB) updateDocExtState(newExtState);
			else extState = newExtState;
			return true;
		}

		public bool isUnread()
		{
			if (String.IsNullOrEmpty(extState)) return false;
			// Looks for an exact, case-sensitive "UNREAD" token; "UNREAD DELIVERED" matches at
			// index 0.
			return Array.IndexOf(extState.Split(' '), DocumentExtendedState.UNREAD.ToString()) >= 0;
		}

		/// <summary>
		/// Снять отметку о непрочитанности
		/// </summary>
		public void setRead()
		{
			if (!isUnread()) return;
			// Empty entries are dropped, so repeated spaces collapse, and Remove takes out only
			// the first UNREAD. Example: "UNREAD  DELIVERED" becomes "DELIVERED".
			List<string> parts = new List<string>(extState.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			parts.Remove(DocumentExtendedState.UNREAD.ToString());
			updateDocExtState(String.Join(" ", parts.ToArray()));
		}

		public void setDocGroup(int? grpId)
		{
			groupId = grpId;
			executeNonQuery("UPDATE DOCS SET DOC_GROUP_ID=@param1 WHERE DOC_ID=@param2", dbValue(grpId), Id);
		}

		/// <summary>
		/// Группа пользователей для первичного документа: группа текущего пользователя, допускающая тип документа
		/// (или первая группа, если useDefault), иначе null.
		/// </summary>
		public CourierUserGroup selectGroupForPrimaryDocument(bool useDefault, bool setToDocument)
		{
			// Groups are checked in GRP_ID order, and the first group whose allowed types include
			// docType wins. With useDefault, the lowest GRP_ID is used when none match.
			List<CourierUserGroup> groups = CourierUserGroup.getAll<CourierUserGroup>("", "GRP_ID");
			CourierUserGroup found = null;
			foreach (CourierUserGroup g in groups)
				if (g.AllowedGroupDocTypes.Contains(docType ?? "")) { found = g; break; }
			if (found == null && useDefault && groups.Count > 0) found = groups[0];
			if (found != null && setToDocument) setDocGroup(found.Id);
			return found;
		}
		#endregion

		/// <summary>
		/// Сбросить плагин документа (он определяется заново по типу)
		/// </summary>
		public void resetDocPlugin()
		{
			resetEnginePlugin();
		}

		partial void resetEnginePlugin();

		#region история
		public bool addDocHistoryItem(string alertLevel, string action, string comment)
		{
			return addDocHistoryItem(alertLevel, action, comment, (int?)null);
		}

		public bool addDocHistoryItem(string alertLevel, string action, string comment, int? relatedDocId)
		{
			string user = "";
			// A failure to get the current login is ignored, and the history row is written with
			// an empty user.
			try { user = CourierUser.CurrentLogin; } catch (Exception) { }
			executeNonQuery("INSERT INTO DOC_HISTORY (DH_DOC_ID, DH_DATE, DH_ALERT_LEVEL, DH_TYPE, DH_COMMENT, DH_USER, DH_REL_DOC_ID) VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7)",
				Id, DateTime.Now, alertLevel ?? "", action ?? "", comment ?? "", user ?? "", dbValue(relatedDocId));
			return true;
		}

		/// <summary>
		/// Записи истории документа в порядке добавления
		/// </summary>
		public List<MelveLin.DB.GenericDBRecord> getHistory()
		{
			// DH_ID order gives the order in which entries were added.
			return select<MelveLin.DB.GenericDBRecord>("SELECT * FROM DOC_HISTORY WHERE DH_DOC_ID=@param1 ORDER BY DH_ID", Id);
		}
		#endregion

		#region заголовки и XML содержимого
		/// <summary>
		/// Новый XML содержимого: корень Сообщение, узел Инфо (имя файла, описание, отправитель, получатель)
		/// и пустой узел Документ с типом документа
		/// </summary>
		public XmlDocument generateXmlHeaders() { return generateXmlHeaders(null); }

		/// <summary>
		/// XML содержимого с заголовками по текущим полям документа; docNode (если задан) становится узлом Документ
		/// </summary>
		public XmlDocument generateXmlHeaders(XmlNode docNode)
		{
			XmlDocument xml = new XmlDocument();
			XmlElement root = xml.CreateElement(XML_ROOT);
			xml.AppendChild(root);
			XmlElement info = xml.CreateElement(XML_INFO);
			root.AppendChild(info);
			info.SetAttribute("ИмяФайла", filename ?? "");
			info.SetAttribute("Описание", description ?? "");
			info.SetAttribute("Тип", docType ?? "");
			info.SetAttribute("Код", Code ?? "");
			info.SetAttribute("Версия", version ?? "");
			XmlElement snd = xml.CreateElement("Отправитель");
			snd.SetAttribute("Код", sender != null ? sender.code ?? "" : "");
			info.AppendChild(snd);
			XmlElement rcv = xml.CreateElement("Получатель");
			rcv.SetAttribute("Код", recipient != null ? recipient.code ?? "" : "");
			info.AppendChild(rcv);
			// A node already named Документ is imported as the document node itself; any other
			// node is wrapped in a new Документ element with type, code and version attributes.
			if (docNode != null && docNode.Name == XML_DOC)
			{
				root.AppendChild(xml.ImportNode(docNode, true));
				return xml;
			}
			XmlElement doc = xml.CreateElement(XML_DOC);
			root.AppendChild(doc);
			doc.SetAttribute("type", docType ?? "");
			doc.SetAttribute("code", Code ?? "");
			doc.SetAttribute("version", version ?? "");
			if (docNode != null) doc.AppendChild(xml.ImportNode(docNode, true));
			return xml;
		}

		/// <summary>
		/// Узел документа в XML содержимого
		/// </summary>
		public XmlNode getDocumentXmlNode(XmlDocument xml)
		{
			// When there is no Сообщение/Документ path, the root element is used, so bare document
			// XML also works.
			XmlNode n = xml.SelectSingleNode("/" + XML_ROOT + "/" + XML_DOC);
			if (n == null && xml.DocumentElement != null) n = xml.DocumentElement;
			return n;
		}

		/// <summary>
		/// Узел документа в XML содержимого из БД (пустого - новый)
		/// </summary>
		public XmlNode getDocumentXmlNode()
		{
			string s = getDocContentXML();
			XmlDocument xml;
			// Empty stored content yields a fresh skeleton that is not saved.
			if (String.IsNullOrEmpty(s)) xml = generateXmlHeaders();
			else { xml = new XmlDocument(); xml.LoadXml(s); }
			return getDocumentXmlNode(xml);
		}

		public XmlNode addXmlDocHeader(XmlNode docNode, string name, string value)
		{
			return addXmlDocHeader(docNode, name, value, false);
		}

		/// <summary>
		/// Добавить заголовок дочерним элементом узла документа; replace - заменить значение имеющегося
		/// </summary>
		public XmlNode addXmlDocHeader(XmlNode docNode, string name, string value, bool replace)
		{
			// Without replace, a new element is always appended, so the same name can appear more
			// than once. name is evaluated as a relative XPath.
			XmlNode n = replace ? docNode.SelectSingleNode(name) : null;
			if (n == null)
			{
				n = docNode.OwnerDocument.CreateElement(name);
				docNode.AppendChild(n);
			}
			n.InnerText = value ?? "";
			return n;
		}

		/// <summary>
		/// Значение заголовка: дочерний элемент или атрибут узла документа, иначе пустая строка
		/// </summary>
		public string getXmlDocHeader(XmlNode docNode, string name)
		{
			if (docNode == null) return "";
			XmlNode n = docNode.SelectSingleNode(name);
			if (n != null) return n.InnerText;
			// A child element takes precedence over an attribute with the same name.
			if (docNode.Attributes != null && docNode.Attributes[name] != null) return docNode.Attributes[name].Value;
			return "";
		}

		public string getDocContentXML()
		{
			if (Id == 0) return null;
			object o = executeScalar("SELECT DOC_CONTENT_XML FROM DOCS WHERE DOC_ID=@param1", Id);
			if (o == null) return null;
			// Byte content is decoded with the adapter's XML encoding; anything else goes through
			// ToString.
			if (o is byte[]) return Adapter.XMLColumnEncoding.GetString((byte[])o);
			return o.ToString();
		}

		public bool insertDocContentXML(XmlDocument xml) { updateDocContentXML(xml.OuterXml); return true; }
		public bool insertDocContentXML(string xml) { updateDocContentXML(xml); return true; }
		public void updateDocContentXML(XmlDocument xml) { updateDocContentXML(xml.OuterXml); }

		/// <summary>
		/// Записать XML содержимого и переписать по нему заголовки DOC_HEADERS
		/// </summary>
		public void updateDocContentXML(string xml)
		{
			// The XML is stored before it is parsed. An exception from LoadXml therefore leaves
			// the new content stored and the old headers in place.
			executeNonQuery("UPDATE DOCS SET DOC_CONTENT_XML=@param1 WHERE DOC_ID=@param2", xml ?? "", Id);
			if (String.IsNullOrEmpty(xml)) return;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlNode docNode = getDocumentXmlNode(doc);
			if (docNode == null) return;
			// All header rows are replaced, including ones set through setHeader. Attributes come
			// first, then child elements that have no element children, and the first occurrence
			// of each name wins. Example: <Документ
			// type="X"><type>Y</type><Номер>5</Номер><Стороны><А/></Стороны></Документ> gives
			// type=X and Номер=5; Стороны is skipped.
			executeNonQuery("DELETE FROM DOC_HEADERS WHERE HEADER_DOC_ID=@param1", Id);
			HashSet<string> written = new HashSet<string>();
			foreach (XmlAttribute a in docNode.Attributes)
				if (written.Add(a.Name)) insertHeader(a.Name, a.Value);
			foreach (XmlNode n in docNode.ChildNodes)
			{
				if (!(n is XmlElement) || hasElementChildren(n)) continue;
				if (written.Add(n.Name)) insertHeader(n.Name, n.InnerText);
			}
		}

		private static bool hasElementChildren(XmlNode n)
		{
			foreach (XmlNode c in n.ChildNodes) if (c is XmlElement) return true;
			return false;
		}

		private void insertHeader(string name, string value)
		{
			executeNonQuery("INSERT INTO DOC_HEADERS (HEADER_DOC_ID, HEADER_NAME, HEADER_VALUE) VALUES (@param1, @param2, @param3)", Id, name, value ?? "");
		}

		private void writeHeader(string name, string value)
		{
			// All rows with this name are updated; a new row is inserted only when none was
			// affected.
			if (executeNonQuery("UPDATE DOC_HEADERS SET HEADER_VALUE=@param1 WHERE HEADER_DOC_ID=@param2 AND HEADER_NAME=@param3", value ?? "", Id, name) == 0)
				insertHeader(name, value);
		}

		/// <summary>
		/// Значение заголовка из DOC_HEADERS ("", если нет)
		/// </summary>
		public string getHeader(string name)
		{
			// MAX picks a single value when duplicate names exist.
			object o = executeScalar("SELECT MAX(HEADER_VALUE) FROM DOC_HEADERS WHERE HEADER_DOC_ID=@param1 AND HEADER_NAME=@param2", Id, name);
			return o == null ? "" : o.ToString();
		}

		public void setHeader(string name, string value)
		{
			headers[name] = value;
			// Before the document is inserted (Id 0), the value is kept only in headers and
			// saveHeaders writes it later.
			if (Id != 0) writeHeader(name, value);
		}

		public void removeHeader(string name)
		{
			headers.Remove(name);
			executeNonQuery("DELETE FROM DOC_HEADERS WHERE HEADER_DOC_ID=@param1 AND HEADER_NAME=@param2", Id, name);
		}
		#endregion

		#region файл документа
		public byte[] getDocContent()
		{
			// The document file is looked up in the store by document Id and filename.
			return CourierFilestore.Current.readFile(Id, filename, false);
		}

		public byte[] getFile()
		{
			return getDocContent();
		}

		public Stream getStream()
		{
			byte[] b = getDocContent();
			return b == null ? null : new MemoryStream(b);
		}
		#endregion

		#region вложения и подписи
		public List<CourierAttachment> getAttachments()
		{
			return getAll<CourierAttachment>("ATT_DOC_ID=@param1", "ATT_ID", Id);
		}

		public List<CourierAttachment> getAttachments(string attDocType)
		{
			// вид вложения - без учета регистра, как его сравнивает SQL Server ("выписка" и "Выписка")
			return getAttachments().FindAll(a => String.Equals(a.attDocType, attDocType, StringComparison.InvariantCultureIgnoreCase));
		}

		public int attachFile(string filePath, string attDocType, string guid) { return attachFile(Path.GetFileName(filePath), File.ReadAllBytes(filePath), attDocType, guid, true); }

		public int attachFile(string fileName, byte[] content, string attDocType, bool shownAsAttachment)
		{
			return attachFile(fileName, content, attDocType, Guid.NewGuid().ToString("N").ToUpper(), shownAsAttachment);
		}

		/// <summary>
		/// Вложить файл: запись DOC_ATTACHMENTS и файл в хранилище; возвращает ATT_ID
		/// </summary>
		public int attachFile(string fileName, byte[] content, string attDocType, string guid, bool shownAsAttachment)
		{
			// Size is set before insert so it is stored in the row. Insert must come before
			// setFile because the store name contains the new ATT_ID.
			CourierAttachment att = new CourierAttachment();
			att.DocId = Id;
			att.FileName = fileName;
			att.attDocType = attDocType;
			att.GUID = guid;
			att.Size = content == null ? 0 : content.Length;
			att.insert();
			att.setFile(content);
			// DOC_HAS_ATTACHMENTS is set only for attachments meant to be shown, and only once.
			if (shownAsAttachment && !hasAttachments)
			{
				hasAttachments = true;
				executeNonQuery("UPDATE DOCS SET DOC_HAS_ATTACHMENTS=@param1 WHERE DOC_ID=@param2", true, Id);
			}
			return att.Id;
		}

		public void deleteAllAttachments()
		{
			foreach (CourierAttachment a in getAttachments()) a.delete();
			// The flag is cleared even if the document had no attachments.
			hasAttachments = false;
			executeNonQuery("UPDATE DOCS SET DOC_HAS_ATTACHMENTS=@param1 WHERE DOC_ID=@param2", false, Id);
		}

		/// <summary>
		/// Подписи документа; withAttachments - и подписи его вложений, withRelated - и подписи, данные по нему в других документах
		/// </summary>
		public List<CourierSignature> getSignatures(bool withAttachments, bool withRelated)
		{
			// Example: withRelated true and withAttachments false give "(DS_DOC_ID=@param1 OR
			// DS_REL_DOC_ID=@param1) AND DS_ATT_ID IS NULL".
			string where = "(DS_DOC_ID=@param1" + (withRelated ? " OR DS_REL_DOC_ID=@param1" : "") + ")";
			if (!withAttachments) where += " AND DS_ATT_ID IS NULL";
			return getAll<CourierSignature>(where, "DS_ID", Id);
		}

		public void deleteAllSignatures()
		{
			executeNonQuery("DELETE FROM DOC_SIGNATURES WHERE DS_DOC_ID=@param1", Id);
		}
		#endregion


		#region блокировки
		public bool tryLockDocument(string actionName, out IGenericDocBlocking existingBlock)
		{
			existingBlock = queryLockState();
			// Any existing lock blocks, including one held by the same user, and it is returned
			// through existingBlock.
			if (existingBlock != null) return false;
			string login = CourierUser.CurrentLogin ?? "";
			executeNonQuery("INSERT INTO DOC_BLOCKING (DB_DOC_ID, DB_USER_LOGIN, DB_TIME, DB_OPERATION) VALUES (@param1, @param2, @param3, @param4)",
				Id, login + "@" + Environment.MachineName, DateTime.Now, actionName ?? "");
			return true;
		}

		public IGenericDocBlocking queryLockState()
		{
			List<MelveLin.DB.GenericDBRecord> l = select<MelveLin.DB.GenericDBRecord>("SELECT * FROM DOC_BLOCKING WHERE DB_DOC_ID=@param1 ORDER BY DB_ID", Id);
			// Only the first row by DB_ID is reported.
			if (l.Count == 0) return null;
			Dictionary<string, object> f = l[0].dbFields;
			GenericDocBlocking b = new GenericDocBlocking();
			b.Id = Convert.ToInt32(f["DB_ID"]);
			b.docId = Id;
			b.userLogin = Convert.ToString(f["DB_USER_LOGIN"]);
			b.userName = b.userLogin;
			b.operation = Convert.ToString(f["DB_OPERATION"]);
			if (f["DB_TIME"] is DateTime) b.time = (DateTime)f["DB_TIME"];
			return b;
		}

		public bool unlockDocument(bool forceUnlock = false)
		{
			string login = (CourierUser.CurrentLogin ?? "") + "@" + Environment.MachineName;
			// A forced unlock removes every lock on the document; otherwise only locks owned by
			// this login on this machine are removed. The result is true if any row was deleted.
			if (forceUnlock) return executeNonQuery("DELETE FROM DOC_BLOCKING WHERE DB_DOC_ID=@param1", Id) > 0;
			return executeNonQuery("DELETE FROM DOC_BLOCKING WHERE DB_DOC_ID=@param1 AND DB_USER_LOGIN=@param2", Id, login) > 0;
		}

		public bool isDocStateChanged()
		{
			object o = executeScalar("SELECT DOC_LAST_EDITED_DATE FROM DOCS WHERE DOC_ID=@param1", Id);
			if (o == null || lastEditedDate == null) return false;
			// One second of tolerance applies. Example: in memory 10:00:00.4 and stored 10:00:01.2
			// gives false; stored 10:00:02 gives true. It also returns false when either value is
			// missing.
			return Convert.ToDateTime(o) > lastEditedDate.Value.AddSeconds(1);
		}
		#endregion

	
		#region выборки, копия и заголовки для плагинов
		/// <summary>
		/// Документы с условием where в порядке orderBy; читатель закрывает соединение при закрытии
		/// </summary>
		public DbDataReader getAll(string where, string orderBy)
		{
			string q = SelectQuery;
			if (!String.IsNullOrEmpty(where)) q += " WHERE " + where;
			if (!String.IsNullOrEmpty(orderBy)) q += " ORDER BY " + orderBy;
			DbConnection conn = openConnection();
			// CloseConnection ties the connection to the reader, so the caller must close or
			// dispose the reader.
			return command(conn, q, null).ExecuteReader(System.Data.CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Копия документа без Id (не записана в БД) с новым GUID; withAttachments - записать ее и вложить файлы вложений
		/// </summary>
		public CourierDocument Clone(bool withAttachments)
		{
			// MemberwiseClone copies fields shallowly, so headers and dbFields are copied
			// explicitly to avoid sharing them. The cached abonents and plugin are still shared
			// with the original.
			CourierDocument c = (CourierDocument)MemberwiseClone();
			c.id = 0;
			c.GUID = Guid.NewGuid().ToString("N").ToUpper();
			c.headers = new Dictionary<string, string>(headers);
			c.dbFields = dbFields == null ? null : new Dictionary<string, object>(dbFields);
			if (withAttachments)
			{
				// The copy is inserted first so that its Id exists before attachFile creates rows
				// and store names. The copied hasAttachments is passed as shownAsAttachment.
				c.insert();
				foreach (CourierAttachment a in getAttachments())
					c.attachFile(a.FileName, a.getFile(), a.attDocType, hasAttachments);
			}
			return c;
		}

		/// <summary>
		/// Заголовки документа из DOC_HEADERS: имя - значение
		/// </summary>
		public Dictionary<string, string> getHeaders()
		{
			Dictionary<string, string> res = new Dictionary<string, string>();
			foreach (CourierDocHeaders h in getAll<CourierDocHeaders>("HEADER_DOC_ID=@param1", "HEADER_ID", Id))
				res[h.Name] = h.headerValue;
			return res;
		}

		/// <summary>
		/// Прочитать в headers заголовки, записанные из XML содержимого
		/// </summary>
		public void loadHeadersXml()
		{
			// Stored values overwrite entries already in headers; other entries are kept.
			foreach (KeyValuePair<string, string> h in getHeaders()) headers[h.Key] = h.Value;
		}

		public List<CourierSignature> getSignatures() { return getSignatures(false, false); }

		public int attachFile(string filePath, string attDocType) { return attachFile(filePath, attDocType, Guid.NewGuid().ToString("N").ToUpper()); }

		public int attachFile(string fileName, byte[] content, string attDocType) { return attachFile(fileName, content, attDocType, true); }
		#endregion
}
}
