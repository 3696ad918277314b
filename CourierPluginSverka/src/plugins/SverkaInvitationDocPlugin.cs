using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using System.Xml;
using CourierPluginSverka.documents;
using CourierPluginSverka.util;
using MelveLin.transport;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginSverka.plugins
{
    [CourierDocPlugin]
    public class SverkaInvitationDocPlugin : SverkaDocPlugin
    {
        protected override void init()
        {
            docType = SVERKA_DOC_TYPE;
            code = SVERKA_INVITATION_DOC_CODE;
            isEditApplicable = false;
            isFormatCheckApplicable = false;
        }

        public override bool isActionAdvertised(string actionName)
        {
            if (actionName == "SVERKA_PROCESS" || actionName == "SVERKA_ACCEPT_INVITATION" || actionName == "SVERKA_DECLINE_INVITATION" || actionName == "CREATE_VYPISKA")
            {
                return true;
            }
            if (actionName == "SVERKA_COMPARE_EXTRACTS")
            {
                return GenericArmEngine.devMode && document.getAttachments(SverkaInvitationDocPlugin.SVERKA_VYPISKA_DOC_CODE).Count == 1;
            }
            if (actionName == "SVERKA_FIND_BOOK")
            {
                return true;
            }
            return base.isActionAdvertised(actionName);
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "SVERKA_PROCESS")
            {
                return document.isIncoming && document.extState == "ACCEPTED" &&
                       document.getAttachments(SverkaInvitationDocPlugin.SVERKA_VYPISKA_DOC_CODE).Count == 1 &&
                       document.state == "PROCESSED" || !document.isIncoming && document.extState == "VYPISKA_RCVD";
            }

            if (actionName == "CREATE_VYPISKA")
            {
                return document.isIncoming && document.extState == "ACCEPTED" &&
                       document.getAttachments(SverkaInvitationDocPlugin.SVERKA_VYPISKA_DOC_CODE).Count == 0;
            }

            if ((actionName == "SVERKA_ACCEPT_INVITATION") || (actionName == "SVERKA_DECLINE_INVITATION"))
            {
                return document.isIncoming && (document.extState == "" || document.extState == "UNREAD") && document.state == "PROCESSED";
            }
            if (actionName == "SVERKA_COMPARE_EXTRACTS")
            {
                return GenericArmEngine.devMode && document.getAttachments(SverkaInvitationDocPlugin.SVERKA_VYPISKA_DOC_CODE).Count == 1;
            }
            if (actionName == "SVERKA_FIND_BOOK")
            {
                return true;
            }
            return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "CREATE_VYPISKA")
            {
                return performReplyAction().HasValue;
            }
            if (actionName == "SVERKA_PROCESS")
            {
                return performProcessVypiska(parameter);
            }
            if (actionName == "SVERKA_ACCEPT_INVITATION")
            {
                return performAcceptInvitation(parameter);
            }
            if (actionName == "SVERKA_DECLINE_INVITATION")
            {
                return performDeclineInvitation(parameter);
            }

            if (actionName == "SVERKA_COMPARE_EXTRACTS")
            {
                return performCompareExtracts(parameter);
            }

            if (actionName == "SVERKA_FIND_BOOK")
            {
                return performFindBook(parameter);
            }

            return base.performAction(actionName, parameter, targets);
        }

        private bool performFindBook(string parameter)
        {
            String bookFileName = document.getXmlDocHeader(document.getDocumentXmlNode(), "ИмяКниги");
            if (string.IsNullOrEmpty(bookFileName))
            {
                CourierGUI.Instance.showWarningMessage("Данное приглашение не связано с какой-либо книгой покупок или продаж!");
                return false;
            }
            CourierDocument book = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME=@param1 AND DOC_PURGED=0 AND DOC_STATE='STORED'", bookFileName);
            if (book == null)
            {
                CourierGUI.Instance.showWarningMessage("Не удалось найти исходную книгу по имени файла " + bookFileName + "!");
                return false;
            }
            CourierGUI.Instance.lastSelectedDocId = book.Id;
            CourierGUI.Instance.selectGUIFolder(book.Code == "КнигаПокупок" ? "STORED_POKUP" : "STORED_PRODAZH", book.Id);
            return true;

        }

        private bool performCompareExtracts(Object parameters)
        {
            String vecFile = GenericArmGUI.showOpenFileDlg("Выберите выписку для сравнения","Выписки|SVERKA_EXTRACT_*.xml");

            if (String.IsNullOrEmpty(vecFile)) return false;

            VypiskaXmlDocument apr = new VypiskaXmlDocument();
            apr.parse(document.getAttachments(SVERKA_VYPISKA_DOC_CODE)[0].getFile());
            VypiskaXmlDocument vec = new VypiskaXmlDocument();
            vec.parse(vecFile);

            VypiskaComparer comparer = new VypiskaComparer();
            List<String> answer = comparer.compare(apr, vec);
            if (answer.Count==0)
            {
                CourierGUI.Instance.showMessage("Расхождений не обнаружено!");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (String s in answer)
                {
                    sb.AppendLine(s);
                }
                CourierGUI.Instance.showWarningMessage("Обнаружены расхождения:\r\n" + sb.ToString());
            }

            return true;
        }

        protected override int? performReplyAction()
        {
            InvitationXmlDocument inv = new InvitationXmlDocument();
            inv.parse(document.getDocContent());
            CourierDocument kniga;
            VypiskaXmlDocument vyp = generateVypiskaForInvitation(inv, out kniga);
            if (vyp == null) return null;

            if (vyp.sdelkiList.Count == 0)
            {

                if (
                    !CourierGUI.Instance.showWarningDlg(
                        "В выбранной книге не обнаружено ни одной подходящей сделки. Возможно, выбрана неверная книга.\r\nПродолжить и сгенерировать пустую выписку (если Вы планируете выбрать другую книгу и повторить процесс, нажмите \"Отмена\")?"))
                    return null;
            }

            CreateVypiskaDocPlugin p = engine.PluginsManager.getCreateDocPlugin(SverkaInvitationDocPlugin.SVERKA_DOC_TYPE, SverkaInvitationDocPlugin.SVERKA_VYPISKA_DOC_CODE, SverkaInvitationDocPlugin.CURRENT_INVITATION_VERSION) as CreateVypiskaDocPlugin;
            p.Recipient = document.sender;
            p.invitationDoc = document;
            p.vypiska = vyp;
            p.bookName = kniga.filename;
            int? id = p.createDoc();

            if (id.HasValue)
            {
                document.updateDocExtState("ANSWER");

                XmlNode mes = document.getDocumentXmlNode();
                
                document.addXmlDocHeader(mes, "ИмяКниги", kniga.filename,true);
                vyp.addXmlHeaders(document, mes);
                document.updateDocContentXML(mes.OwnerDocument);
                
                CourierDocument doc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", id);
                engine.getGUI().selectFolder("DRAFT");
                this.runWizard(doc);
            }
            
            return id;
        }

        protected VypiskaXmlDocument generateVypiskaForInvitation(InvitationXmlDocument inv, out CourierDocument kniga)
        {
            bool isVendor = (inv.Role == "Продавец");
            //Надо запускать мастер выбора по выписке

            String quater = VypiskaComparer.getQuater(inv.periodEnd);
            MelveLin.util.RennefenLogger.info("Вычислили квартал по приглашению: " + quater + " по дате конца периода " + inv.periodEnd.ToShortDateString());


            kniga = null;
            using (var form = new SelectBookForm())
            {
                form.invquater = quater;
                form.isContragentVendor = isVendor;
                form.selectCondition = delegate(CourierDocument p) { return p.extState != "FINISHED"; };
                form.refreshBooksList();
                kniga = form.selectItem() as CourierDocument;
            }

            if (kniga == null) return null;

            GenericArmGUI.showProgressForm("Идет просмотр книги...");

            KnigaSaxParser parser;
            if (!isVendor)
                parser = new KnigaProdazhSaxParser();
            else
                parser = new KnigaPokupokSaxParser();

            RennefenLogger.infoDevMode("Отправитель приглашения: " + inv.Sender.name + " " + inv.Sender.inn + " " + inv.Sender.kpp);
            RennefenLogger.infoDevMode("Получатель приглашения: " + inv.Recipient.name + " " + inv.Recipient.inn + " " + inv.Recipient.kpp);
            RennefenLogger.infoDevMode("Покупатель: " + inv.Buyer.name + " " + inv.Buyer.inn + " " + inv.Buyer.kpp);
            RennefenLogger.infoDevMode("Продавец: " + inv.Vendor.name + " " + inv.Vendor.inn + " " + inv.Vendor.kpp);

            AbonentInfo selected = isVendor ? inv.Vendor : inv.Buyer;
            string abonentID = selected.inn;

            RennefenLogger.info("Пытаемся сгенерировать выписку для контрагента " + selected.name + " " + selected.inn + " " + selected.kpp);

            if (!string.IsNullOrEmpty(selected.kpp))
                abonentID += "_" + selected.kpp;


            parser.parse(kniga.getStream(),
                        new HashSet<string> { abonentID },
                        inv.OperationCodes == null ? null : new HashSet<string>(inv.OperationCodes),
                        inv.periodStart, inv.periodEnd);

            GenericArmGUI.hideProgressForm();

            VypiskaXmlDocument vypiska = parser.vypiski[abonentID];
            vypiska.Buyer = inv.Buyer;
            vypiska.Vendor = inv.Vendor;
            vypiska.Sender = document.recipient.getAbonentInfo();
            vypiska.Recipient = document.sender.getAbonentInfo();
            vypiska.BookFileName = kniga.filename;
            vypiska.BookFileDate = (DateTime)kniga.createDate;
            vypiska.generateXml();

            return vypiska;
        }

        private bool performDeclineInvitation(String parameter)
        {
            //Пока будем просто присылать чистый ответ об отказе от сверки
            SverkaDenialXmlDocument denial = new SverkaDenialXmlDocument();
            this.fillHeaders(denial);

            denial.Comment = GenericArmGUI.getSimpleMultilineTextInputFromUser("Введите причину отказа");

            if (string.IsNullOrEmpty(denial.Comment)) return false;
            
                int? id = createDoc(denial, SVERKA_DOC_TYPE, SVERKA_DENIAL_DOC_CODE, CURRENT_INVITATION_VERSION, SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_INVITE_RESPONSE_CODE, SverkaConsts.DOCTYPE_SVERKA_UVED_NEGATIVE_CODE));
                if (id != null)
                {
                    document.updateDocExtState("REJECTED");
                    engine.getGUI().selectFolder("DRAFT");
                    CourierDocument doc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", id);
                    this.runWizard(doc);
                }
                return true;
        }

        private void fillHeaders(SverkaXmlDocBase answer)
        {
            this.fillAbonentsData(answer);

            InvitationXmlDocument invite = new InvitationXmlDocument();
            invite.parse(document.getDocContent());

            answer.Buyer = invite.Buyer;
            answer.Vendor = invite.Vendor;
            answer.periodStart = invite.periodStart;
            answer.periodEnd = invite.periodEnd;
            answer.OperationCodes = invite.OperationCodes;
        }

        private bool performAcceptInvitation(String parameter)
        {
            SverkaAgreementXmlDocument agreement = new SverkaAgreementXmlDocument();

            this.fillHeaders(agreement);

            string comments;
            using (var commentsForm = new SimpleEnterTextForm()) {
                commentsForm.Text = "Введите комментарий";
                commentsForm.AllowEmptyInput = true;
                commentsForm.setComment("Рекомендуем добавить контактные данные, ФИО отв. лица и т.д.");
                commentsForm.setMultiline();

                commentsForm.Width = 400;

                if (commentsForm.ShowDialog() != DialogResult.OK) return false;

                if (string.IsNullOrWhiteSpace(commentsForm.textBox1.Text)) {
                    if (
                        !CourierGUI.Instance.showWarningDlg(
                            "Отправить согласие на сверку без комментариев и контактных данных?")) {
                        return false;
                    }
                }
                comments = commentsForm.textBox1.Text.Trim();
            } 


            agreement.Comment = comments;

            int? id = createDoc(agreement, SVERKA_DOC_TYPE, SVERKA_AGREEMENT_DOC_CODE, CURRENT_INVITATION_VERSION, SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_INVITE_RESPONSE_CODE, SverkaConsts.DOCTYPE_SVERKA_UVED_POSITIVE_CODE));

            document.updateDocExtState("ACCEPTED");
            engine.getGUI().selectFolder("DRAFT");

            if (id != null)
            {
                CourierDocument doc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", id);
                this.runWizard(doc);
            }

            return id != null;
        }

        private bool performProcessVypiska(String parameter)
        {
            GenericArmGUI g = GenericArmGUI.getInstance();
            List<CourierAttachment> atts = document.getAttachments(SVERKA_VYPISKA_DOC_CODE);
            if (atts.Count == 0) throw new RegularExceptionWithMessage("К данному приглашению не приложена ни одна выписка (была удалена?)", "WARN");

            VypiskaXmlDocument own = new VypiskaXmlDocument();
            own.parse(atts[0].getFile());
        
            VypiskaXmlDocument counter;

            if (document.isIncoming) //Сверка на нашей стороне. 
            {
                InvitationXmlDocument inv = new InvitationXmlDocument();
                inv.parse(document.getDocContent());

                CourierDocument kniga;
                counter = generateVypiskaForInvitation(inv, out kniga);

                if (counter == null) return false;

                if (counter.sdelkiList.Count == 0)
                {

                    if (
                        !CourierGUI.Instance.showWarningDlg(
                            "В выбранной книге не обнаружено ни одной подходящей сделки. Возможно, выбрана неверная книга.\r\nПродолжить и сгенерировать пустую выписку (если Вы планируете выбрать другую книгу и повторить процесс, нажмите \"Отмена\")?"))
                        return false;
                }

                byte[] vypiskabytes = XmlUtil.getXmlByteArray(counter.getXmlDocument(), Encoding.GetEncoding("windows-1251"), false);

                if (GenericArmEngine.devMode)
                {
                    File.WriteAllBytes(GenericArmEngine.TempPath + "/vypiska" + TextUtils.getGUIDNoDashes() + ".xml", vypiskabytes);
                }

                  //Обновим документ, добавим имя книги в приглашение
                document.updateDocExtState("ANSWER");
                XmlNode mes = document.getDocumentXmlNode();
                document.addXmlDocHeader(mes, "ИмяКниги", kniga.filename,true);
                document.updateDocContentXML(mes.OwnerDocument);

                counter.parse(vypiskabytes);
            }
            else
            {
                //Сверка на стороне партнера. Нужно найти связанный документ.
                CourierDocument attdoc = CourierDocument.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME LIKE 'SVERKA_EXTRACT_%'", document.relatedOriginalDocId);
                if (attdoc==null)
                {
                    g.showWarningMessage("Не обнаружено связанной с приглашением ответной выписки!");
                    return false;
                }
                counter = new VypiskaXmlDocument();
                counter.parse(attdoc.getDocContent());
            }




            List<string> diffs;
            int? id = createSverkaResult(document, own, counter, out diffs);
         

            if (id.HasValue)
            {
                document.updateDocExtState(diffs.Count == 0 ? "EOD_OK" : "EOD_UU");
                CourierDocument result = CourierDocument.get<CourierDocument>("DOC_ID=@param1", id);
                this.RunWizardForSverkaResult(result, diffs.Count>0 && document.isIncoming);
            }

            return id.HasValue;
}

        public void fillAbonentsData(SverkaXmlDocBase doc)
        {
            doc.Sender = engine.LocalOrganization.getAbonentInfo();
            doc.Recipient = document.sender.getAbonentInfo();
        }

        public int? createDoc(SverkaXmlDocBase sverkadoc, String doctype, String code, String version, String description)
        {
            CourierDocument answerdoc = new CourierDocument(engine.getDBConnection(),engine);
            CourierAbonent sender = engine.LocalOrganization;

            sverkadoc.generateXml();

            answerdoc.init(doctype, code, version, sverkadoc.idFile + ".xml", description, engine.LocalOrganization.Id, document.sender.Id, "CHECKED");

            var header = answerdoc.generateXmlHeaders();
            answerdoc.relatedDocId = document.Id;
            answerdoc.relatedOriginalDocId = document.relatedOriginalDocId;
            answerdoc.GUID = document.GUID;
            answerdoc.insert();
            answerdoc.insertDocContentXML(header);
            XmlDocument xml = sverkadoc.getXmlDocument();
            engine.Filestore.writeFile(answerdoc.Id, answerdoc.filename, XmlUtil.getXmlByteArray(xml, Encoding.GetEncoding("windows-1251"), false, " "));
            return answerdoc.Id;
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return att.attDocType != SVERKA_VYPISKA_DOC_CODE;
        }
    }
}
