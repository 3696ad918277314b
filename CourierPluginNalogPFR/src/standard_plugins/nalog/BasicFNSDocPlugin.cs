/*
 * Controls and runs the actions available on outgoing tax-office documents: it blocks CRYPT and
 * SIGN for IZ_ files, and it gates and runs creation of an information request and of clones sent
 * to other recipient codes. performCloneForMRI drives the cloning. It asks the user for target
 * codes, then for each code it builds a new CHECKED document. It writes the new file name,
 * recipient and КодНО into the headers, content and power-of-attorney attachments through
 * generateCloneName and the fix* helpers. It then runs the format check when that applies.
 * Subclasses turn cloning on through isCloneForMRIEnabled and adjust the rewritten XML through the
 * two virtual fix hooks.
 */
using MelveLin.GUI;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter;
using Courier.NET.Utils;
using CourierPluginNalogPFR.standard_actions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    public class BasicFNSDocPlugin : DefaultFNSDocPlugin
    {
        /// <summary>
        /// Cloning is off unless a subclass sets this; CREATE_CLONE stays disabled while it is
        /// false.
        /// </summary>
        protected bool isCloneForMRIEnabled = false;
        public override bool isActionEnabled(string actionName)
        {
            bool isForLocalOrg = this.document.isForLocalOrg();
            // ToUpper makes the IZ_ prefix test case-insensitive, so "iz_..." is also blocked from
            // encryption and signing.
            if ((actionName == "CRYPT" || actionName == "SIGN") && document.filename.ToUpper().StartsWith("IZ_"))
            {
                return false;
            }
            else if (actionName == "CREATE_IS")
            {
                if (!isForLocalOrg)
                {
                    return false;
                }
                // An information request needs a SENT document and both SupportIS contact
                // settings, Email and Phone, to be non-empty.
                return this.document.state == "SENT" && !String.IsNullOrEmpty(this.engine.getSetting("SupportIS", "Email"))
                    && !String.IsNullOrEmpty(this.engine.getSetting("SupportIS", "Phone"));
            } else if (actionName == "CREATE_CLONE")
            {
                // All four conditions must hold: a local-org document, one-window mode, cloning
                // enabled and a CHECKED or SENT state.
                return isForLocalOrg && this.isOneWindowMode()  && isCloneForMRIEnabled
                    && (document.state == "CHECKED" || document.state == "SENT");
            }
            else
            {
                return base.isActionEnabled(actionName);
            }
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "CREATE_IS")
            {
                return BasicFNSDocPlugin.createInfoSpravka(this.document);
            }
            else
            {
                if (actionName == "CREATE_CLONE")
                {
                    // Cloning runs first, and base.performAction is still called afterwards; its
                    // result is what this method returns for CREATE_CLONE.
                    this.performCloneForMRI();
                }
                return base.performAction(actionName, parameter, targets);
            }
        }

        protected virtual void performCloneForMRI()
        {
            CourierGUI gui = CourierGUI.Instance;
            CourierEngine engine = CourierEngine.Instance;
            ICourierFilestore filestore = engine.Filestore;

            //1. выбор МРИ, куда направить.
            using (SelectTargetNOForm sform = new SelectTargetNOForm())
            {
                if (!(sform.ShowDialog() == System.Windows.Forms.DialogResult.OK))
                {
                    //Пользователь не выбрал ни одного НО, выходим.
                    return;
                }
                List<string> targetCodes = sform.getSelectedRecipients();
                // A target equal to the current recipient triggers a confirmation; if the user
                // declines, only that code is dropped and the other targets are kept.
                if (targetCodes.Where(p => p == this.document.recipient.code).Any())
                {
                    if (!CourierGUI.Instance.showWarningDlgYesNo("Данное сообщение уже было направлено в НО " + this.document.recipient.code +
                        " ранее, все равно создать клон для этого НО?"))
                    {
                        targetCodes = targetCodes.Where(p => p != this.document.recipient.code).ToList();
                    }
                }
                // The list can be empty here if the only selected code was the current recipient
                // and the user declined.
                if (targetCodes.Count() == 0)
                {
                    //отменили операцию, все уже удалили, делать нечего
                    return;
                }
                if (!gui.showConfirmDlg("Создать сообщения-клоны в перечисленные НО?"))
                {
                    return;
                }
                try
                {
                    int cnt = 0;
                    foreach (string recCode in targetCodes)
                    {
                        cnt++;
                        // Progress is a whole-number percentage of the targets done. With 3
                        // targets it shows 33, 66 and then 100.
                        GenericArmGUI.showProgressForm("Создаем клон для НО " + recCode, cnt * 100 / targetCodes.Count);

                        //2. Создаем сообщение-клон вместо.

                        CourierDocument clone = document.Clone(false);
                        clone.filename = this.generateCloneName(document.filename, recCode);
                        XmlDocument docxml = clone.generateXmlHeaders();
                        XmlNode docnode = clone.getDocumentXmlNode(docxml);

                        // Receives the original document and the clone's freshly generated
                        // document node.
                        copyDocNodeFromClone(document, docnode);

                        //3. Проставляем дирректорию для сообщений на проверке
                        clone.state = "CHECKED";

                        // The clone is inserted before its content XML, history and stored file
                        // are written, because those later steps refer to the clone record and
                        // clone.Id.
                        clone.insert();

                        // The Инфо element carries the clone's new file name. fixDocContentXML
                        // then sets ИдПол to the target code by default.
                        XmlUtil.setAttrValue(docnode.OwnerDocument.GetElementsByTagName("Инфо")[0], "ИмяФайла", clone.filename);
                        this.fixDocContentXML(clone, docnode, recCode);
                        clone.updateDocContentXML(docnode.OwnerDocument);

                        // The history item points back to the original's Id, not the clone's.
                        int cloneDocId = document.Id;
                        clone.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан на основе " + document.filename, cloneDocId);

                        // The stored content is rebuilt from the original's content, with ИдФайл
                        // and КодНО rewritten for the target code.
                        byte[] docContent = fixContentForTaxCode(clone, recCode);
                        filestore.writeFile(clone.Id, clone.filename, docContent);
                        foreach(CourierAttachment att in document.getAttachments())
                        {
                            //вложение не документ сам по себе, меняем имя файла вручную
                            string fname = att.FileName;
                            byte[] content = att.getFile();
                            // Only power-of-attorney attachments get a new name and rewritten XML;
                            // every other attachment is copied with its original name and bytes.
                            if (att.attDocType == "доверенность")
                            {
                                string newfilename;
                                content = this.fixDoverForTaxCode(fname, content, recCode, out newfilename);
                                fname = newfilename;
                            }
                            clone.attachFile(fname, content, att.attDocType, document.hasAttachments);
                        }

                        if (this.isFormatCheckApplicable)
                        {
                            //5. Если не проверить, то в буфер и предлагать исправить в ручную.
                            ICheckDocPlugin checkPlugin = engine.PluginsManager.getCheckDocPlugin(clone);
                            // A clone that fails the check is kept but moved to DRAFT. Declining
                            // to continue stops the loop, and clones already created for earlier
                            // codes remain.
                            if (!checkPlugin.check())
                            {
                                clone.updateDocState("DRAFT");
                                if (!gui.showWarningDlgYesNo("Документ-клон не прошел проверку по ФЛК (наиболее вероятно, что проблемы имеются и в клонируемом оригинале).\r\n"+
                                    "Продолжить клонирование, несмотря на ошибки?"))
                                {
                                    break; //будем выходить.
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception aborts the remaining targets; clones created before it are not
                    // removed.
                    gui.showErrorMessage("Ошибка клонирования сообщений", ex);
                }
                finally
                {
                    GenericArmGUI.hideProgressForm();
                }
                // The folder refresh and the switch to DRAFT_ALL run after a normal finish, after
                // the loop is stopped early and after an error.
                gui.MainFoldersTree.refreshHotCount();
                gui.selectFolder("DRAFT_ALL");
            }
        }

        /// <summary>
        /// Hook for subclasses; by default it only writes the target code as ИдПол into the clone's
        /// header node.
        /// </summary>
        protected virtual void fixDocContentXML(CourierDocument clone, XmlNode docnode, string taxcode)
        {
            clone.addXmlDocHeader(docnode, "ИдПол", taxcode);
        }

        /// <summary>
        /// Rewrites a power-of-attorney XML for the target code. It gets a clone-style name, sets
        /// ИдФайл to that name without extension and sets КодНО on the first Документ element. It
        /// expects the content to parse as XML containing a Документ element.
        /// </summary>
        private byte[] fixDoverForTaxCode(string dovName, byte[] content, string taxcode, out string dovNameNew)
        {
            dovNameNew = this.generateCloneName(dovName, taxcode);

            XmlDocument xml = new XmlDocument();
            xml.Load(new MemoryStream(content));

            XmlUtil.setAttrValue(xml.DocumentElement, "ИдФайл", Path.GetFileNameWithoutExtension(dovNameNew));

            XmlUtil.setAttrValue(xml.GetElementsByTagName("Документ")[0], "КодНО", taxcode);

            return XmlUtil.saveIn1251(xml);
        }

        /// <summary>
        /// Reads the original document's content, not the clone's. ИдФайл becomes the clone's file
        /// name without ".xml" before the subclass hook adjusts the body.
        /// </summary>
        private byte[] fixContentForTaxCode(CourierDocument clone, string taxcode)
        {
            XmlDocument docContentXml = new XmlDocument();
            docContentXml.Load(new MemoryStream(document.getDocContent()));

            XmlUtil.setAttrValue(docContentXml.DocumentElement, "ИдФайл", Path.GetFileNameWithoutExtension(clone.filename));

            this.fixContentForTaxCodeInternal(clone, docContentXml, taxcode);

            return XmlUtil.saveIn1251(docContentXml);
        }

        /// <summary>
        /// By default only the first Документ element's КодНО is replaced; subclasses can rewrite
        /// more.
        /// </summary>
        protected virtual void fixContentForTaxCodeInternal(CourierDocument clone, XmlDocument xml, string taxcode)
        {
            XmlUtil.setAttrValue(xml.GetElementsByTagName("Документ")[0], "КодНО", taxcode);
        }

        /// <summary>
        /// The name must have at least seven '_'-separated parts, or indexing throws. Part 3
        /// becomes the target code and part 6 a new GUID plus ".xml". For example,
        /// "A_B_C_OLD_D_E_F.xml" with code "X" becomes "A_B_C_X_D_E_&lt;guid&gt;.xml"; any parts
        /// after index 6 are kept.
        /// </summary>
        private string generateCloneName(string oldFileName, string taxcode)
        {
            string[] fileNameSplit = oldFileName.Split('_');
            fileNameSplit[3] = taxcode;
            fileNameSplit[6] = Guid.NewGuid().ToString() + ".xml";
            return TextUtils.getCommaSeparatedList(fileNameSplit.ToList(), false, "_");
        }

        /// <summary>
        /// Wraps the single document in a list for ISRequestHelper and reports success
        /// unconditionally.
        /// </summary>
        public static bool createInfoSpravka(CourierDocument document)
        {
            List<IGenericArmDocument> docList = new List<IGenericArmDocument>();
            docList.Add(document);
            ISRequestHelper.createIs(docList);
            return true;
        }
    }
}
