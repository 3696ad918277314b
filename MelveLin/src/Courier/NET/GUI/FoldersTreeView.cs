using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using MelveLin.GUI;
using MelveLin.util;
using MelveLin.engine;


namespace Courier.NET.GUI {
    public class FoldersTreeView {


        protected Font boldTreeFont;
        public TreeView FoldersTree { get; set; }

        public GenericArmEngine engine { get; set; }
        public GenericArmGUI gui { get; set; }

        //морда для системы online-поиска
        public Dictionary<String, String> WebSearchHelpers = new Dictionary<string, string>();
        // Список аббревиатур для папок
        public static Dictionary<String, String> folderAliases = new Dictionary<string, string>();
        public static bool useTreeIcons = true;

        /// <summary>
        /// SQL condition appended with " AND " to each folder's hot-count query to get the "мои"
        /// count. When it is empty, both counts come from the same query and are always equal.
        /// </summary>
        public string hotCounterCurrAbnFilter = "";

        public FoldersTreeView( TreeView tree, GenericArmEngine engine, GenericArmGUI gui) {
            this.FoldersTree = tree;
            this.engine = engine;
            this.gui = gui;
            boldTreeFont = new Font(this.FoldersTree.Font, FontStyle.Bold);
        }

        public void setTreeFontSize( float size ) {
            this.FoldersTree.Font = new Font(this.FoldersTree.Font.FontFamily, size);
            boldTreeFont = new Font(this.FoldersTree.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Загрузка файла с описанием дерева папок
        /// </summary>
        /// <param name="xmlfile">Имя файла</param>
        public void loadFoldersTree(String xmlfile) {
            folderAliases.Clear();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlfile);

            // Only the root element name is checked. Child elements that are not named "Node" are
            // skipped one by one in addSubFolder.
            if (!doc.DocumentElement.Name.Equals("FoldersTree"))
                throw new Exception("Неверный корневой элемент в файле описания дерева папок!");

            foreach (XmlNode xnode in doc.DocumentElement.ChildNodes) {
                addSubFolder(xnode, null);
            }
        }

        /// <summary>
        /// Добавление узла папки, входящего в дерево папок.
        /// </summary>
        protected TreeNode addSubFolder(XmlNode node, TreeNode treeNode) {
            // Each "Node" element is one folder. The return value is the created tree node, or,
            // for a hidden folder, the parent it was merged into; it is null when a top-level
            // folder is hidden.
            if (!node.Name.Equals("Node")) return null;

            bool hideNode = false;
            // In simple mode a folder is shown only if it has SimpleMode="true". Hidden folders
            // are not removed from the tree: their children are attached to the nearest visible
            // ancestor instead.
            if ( engine.IsSimpleMode && !XmlUtil.getAttrValue(node, "SimpleMode").Equals("true", StringComparison.OrdinalIgnoreCase) ) {
                hideNode = true;
            }

            String title = XmlUtil.getAttrValue(node, "Title");
            TreeNode tNode = treeNode;

            // Read before the children are added, but applied only after them, so Expand runs on a
            // node that already holds its subtree.
            bool isCollapsed = XmlUtil.getAttrValue(node, "Collapsed", "false").Equals("true", StringComparison.OrdinalIgnoreCase);

            if ( !hideNode ) {
                // Passing a null treeNode means the folder is added at the top level of the tree.
                tNode = treeNode == null ? this.FoldersTree.Nodes.Add(title) : treeNode.Nodes.Add(title);
                tNode.Tag = XmlUtil.getAttrValue(node, "Tag");
                String color = XmlUtil.getAttrValue(node, "Color");
                if (!String.IsNullOrEmpty(color)) {
                    // Color.FromName gives an empty color, not an exception, for an unknown name,
                    // so a typo in Color does not stop the load.
                    tNode.ForeColor = Color.FromName(color);
                } else {
                    tNode.ForeColor = CustomColorPalette.MainForeColor;
                }

                // This assumes getAttrValue returns an empty string rather than null for a missing
                // attribute; a null here would throw from ToLower. A value of exactly "bold"
                // reuses the shared bold font. Any other value is matched by substring, so "bold
                // italic" gives both styles.
                String style = XmlUtil.getAttrValue(node, "Style").ToLower();
                if (!String.IsNullOrEmpty(style)) {
                    if (style.Equals("bold")) {
                        tNode.NodeFont = boldTreeFont;
                    } else {
                        FontStyle fs = FontStyle.Regular;
                        if (style.Contains("bold")) {
                            fs |= FontStyle.Bold;
                        }
                        if (style.Contains("italic")) {
                            fs |= FontStyle.Italic;
                        }
                        tNode.NodeFont = new Font(this.FoldersTree.Font, fs);
                    }
                }
                tNode.Text = title;
            } else {
                // Dictionary.Add throws on a duplicate alias, and a null Tag on tNode throws too;
                // both are swallowed, so the first alias registered wins. A hidden top-level
                // folder (tNode null) gets no alias.
                try {
                    if (tNode != null)
                        folderAliases.Add(XmlUtil.getAttrValue(node, "Tag"), tNode.Tag.ToString());
                } catch { }
            }


            // Если в дереве есть дочерние узлы, добавляем и их
            foreach (XmlNode childNode in node.ChildNodes) {
                addSubFolder(childNode, tNode);
            }
            if ( !isCollapsed &&!hideNode ) {
                tNode.Expand();
            }

            return tNode;
        }

        /// <summary>
        /// Установка иконки в папке в соответствии с XML-файлом дерева папок
        /// </summary>
        protected void setTreeFolderIcon(TreeNode node) {
            // When icons are turned off, index 0 is assigned; setTreeFolderIcons sets ImageList to
            // null in that case.
            if (!useTreeIcons) {
                // Если иконки в дереве ГА не используются, папке назначается пустая иконка
                node.ImageIndex = node.SelectedImageIndex = 0;
                return;
            }

            if (node.Tag == null)
                return;

            String tag = node.Tag.ToString();
            // Only the first space-separated word of the Tag names the folder. Bookmark nodes, for
            // example, have the Tag "URL <address>", so their lookup key is "URL".
            String[] tagSplit = tag.Split(' ');
            if (tagSplit.Length == 0)
                return;

            GenericArmFolder folder = GenericArmEngine.Folders.getFolder(tagSplit[0]);
            if (folder == null)
                return;

            // Назначение иконок
            node.ImageIndex = getFolderIconIndex(folder.iconName);
            node.SelectedImageIndex = getFolderIconIndex(folder.iconNameSelected);
        }
        
        private int getFolderIconIndex(String iconName) {
            // Simple mode draws the tree with 32-pixel icons, and the index must come from the
            // same list that setTreeFolderIcons assigned to the tree. An icon that is not found
            // falls back to folder.png.
            int index = engine.IsSimpleMode ? gui.getIconIndex32(iconName) : gui.getSmallIconIndex(iconName);
            if (index == -1)
                index = engine.IsSimpleMode ? gui.getIconIndex32("folder.png") : gui.getSmallIconIndex("folder.png");
            return index;
        }
        

        /// <summary>
        /// Replaces the ImageList before reindexing every node, so an icon mode change takes effect
        /// after one call.
        /// </summary>
        public void setTreeFolderIcons() {
            if (FoldersTreeView.useTreeIcons) {
                FoldersTree.ImageList = engine.IsSimpleMode ? gui.getIconImageList32() : gui.getSmallIconImageList();
            } else {
                FoldersTree.ImageList = null;
            }
            foreach (TreeNode root in FoldersTree.Nodes) {
                setTreeFolderIcons(root);
            }
        }

        protected void setTreeFolderIcons(TreeNode root) {
            setTreeFolderIcon(root);
            foreach (TreeNode childRoot in root.Nodes) {
                setTreeFolderIcons(childRoot);
            }
        }

        /// <summary>
        /// Поиск узла папки по значению её тега
        /// </summary>
        /// <param name="nodes">Коллекция узлов (древовидное представление раздела)</param>
        /// <param name="tag">Значение тега</param>
        /// <param name="recursive">Искать рекурсивно</param>
        /// <returns>Узел папки</returns>
        public static TreeNode findNodeByTag(TreeNodeCollection nodes, String tag, bool recursive) {
            // Aliases are resolved first, so a lookup for a folder hidden in simple mode returns
            // the visible node that stands in for it.
            if ( FoldersTreeView.folderAliases.ContainsKey(tag) ) {
                tag = FoldersTreeView.folderAliases[tag];
            }
            TreeNode tNode = null;
            
            
            // The search is depth-first in tree order and returns the first match. With recursive
            // set to false, only the given level is searched.
            foreach (TreeNode node in nodes) {
                if (tag.Equals(node.Tag)) {
                    tNode = node;
                    break;
                }
                if (recursive) {
                    tNode = FoldersTreeView.findNodeByTag(node.Nodes, tag, true);
                    if (tNode != null) {
                        break;
                    }
                }
            }
            
            return tNode;
        }

        protected String folderWarnings;
        private bool warningForOthers = false;
        private bool warningNotForMe = false;

        /// <summary>
        /// Обновить информацию о кол-ве документов в определеных папках.
        /// </summary>
        /// <param name="folders">Список тегов папок,</param>
        public void refreshHotCount( params String[] folders) {
            // The warning text and both flags are reset here and then gathered from every node
            // during the walk below, so they describe the whole tree after each call.
            GenericArmEngine.HotCountsWereUpdated = true;
            folderWarnings = "";
            warningForOthers = false;
            warningNotForMe = false;

            DateTime start = DateTime.Now;

            FoldersTree.BeginUpdate();
            // Every top-level root and its subtree are walked.
            foreach (TreeNode root in FoldersTree.Nodes) {
                refreshHotCount(root, folders);
            }
            FoldersTree.EndUpdate();

            if ( !String.IsNullOrEmpty(folderWarnings) ) {
                // warningNotForMe together with warningForOthers means at least one folder has
                // documents that only other organizations can see.
                if (warningNotForMe && warningForOthers) {
                    folderWarnings += "(Предупреждение относится к другим организациям, для проведения рекомендуемых действий необходимо {сменить учетную запись|#cc_action_RELOGIN}). ";
                } else if (warningForOthers)
                    folderWarnings += "(Предупреждение частично относится к другим организациям, для проведения рекомендуемых действий может потребоваться {сменить учетную запись|#cc_action_RELOGIN}). ";
            }
            RennefenLogger.infoDevMode("Обновляем счетчики: " + TextUtils.getCommaSeparatedList(new List<String>(folders), false, ",") + ", " + DateTime.Now.Subtract(start).TotalMilliseconds + "мс");
            this.gui.setFolderWarnings(folderWarnings);
        }


        /// <summary>
        /// Обновление кол-ва докуметов в папке
        /// </summary>
        protected void refreshHotCount( TreeNode node, String[] folders) {
            // Children are handled before the node itself, so warnings are added in post-order.
            foreach (TreeNode child in node.Nodes) {
                refreshHotCount(child, folders);
            }

            if (node.Tag == null) {
                return;
            }
            String tag = (String)node.Tag;

            if (folders.Length > 0) {
                bool isNodeTagInFolders = false;
                foreach (String folderTag in folders) {
                    if (folderTag.Equals(tag) || (folderTag == "*")) {
                        isNodeTagInFolders = true;
                        break;
                    }
                }
                if (!isNodeTagInFolders) {
                    // A folder that is skipped still contributes its warning, taken from the
                    // counter already in its text. For example, "Входящие (мои:0,все:3)" makes the
                    // warning end with "(мои:0,все:3)." and sets warningNotForMe.
                    if ( node.Text.IndexOf("(") > 0) {
                        GenericArmFolder folder = GenericArmEngine.Folders.getFolder(tag);
                        if ( folder != null && !String.IsNullOrEmpty(folder.NotEmptyNotification) ) {
                            folderWarnings += (String.IsNullOrEmpty(folderWarnings) ? "" : "\r\n") + folder.NotEmptyNotification + node.Text.Substring(node.Text.IndexOf("(")) + ". ";
                        }
                        if ( node.Text.IndexOf("(мои:0") > 0 ) {
                            warningNotForMe = true;
                        } else if ( node.Text.IndexOf("(мои:") > 0) {
                            warningForOthers = true;
                        }
                    }
                    return;
                }                
            }           

            GenericArmFolder refreshFolder = GenericArmEngine.Folders.getFolder(tag);
            if (refreshFolder == null) {
                return;
            }
            String query = refreshFolder.sqlQueryHotCount;
            if (String.IsNullOrEmpty(query)) {
                return;
            }

            String nodeText = node.Text.Trim();
            // Removes the previous counter so the counters do not pile up. For example, "Входящие
            // (2)     " becomes "Входящие" before the new counter is added. A '(' in position 0 is
            // not treated as a counter.
            if (nodeText.LastIndexOf('(') > 0) {
                nodeText = nodeText.Substring(0, nodeText.LastIndexOf('(')).TrimEnd();
            }
            try {
                DateTime start = DateTime.Now;
                // count is the total over all organizations. count1 is narrowed by
                // hotCounterCurrAbnFilter and equals count when there is no filter.
                int count1, count = count1 = DBHelper.executeScalar<int>(query);

                if (!String.IsNullOrEmpty(this.hotCounterCurrAbnFilter)) {
                    count1 = DBHelper.executeScalar<int>(query + " AND "+ this.hotCounterCurrAbnFilter);
                }

                // Equal counts show "(n)". Different counts show "(мои:x,все:y)", which is the
                // form the skipped-folder branch above parses on later refreshes.
                if (count1 > 0 || count>0) {
                    if (count1 == count) {
                        nodeText += "(" + count1.ToString() + ")";
                    } else {
                        nodeText += "(мои:" + count1.ToString() + ",все:"+count.ToString()+")";
                        warningForOthers = true;
                    }
                    node.NodeFont = boldTreeFont;
                    if ( !String.IsNullOrEmpty(refreshFolder.NotEmptyNotification)) {
                        folderWarnings += (String.IsNullOrEmpty(folderWarnings) ? "" : "\r\n")+refreshFolder.NotEmptyNotification+". ";
                    }
                    // Documents exist, but none belong to the current organization.
                    if (count1 == 0) {
                        warningNotForMe = true;
                    }
                } else {
                    node.NodeFont = this.FoldersTree.Font;
                }

                DateTime end = DateTime.Now;
                if (GenericArmEngine.devMode) {
                    RennefenLogger.info("Время обновления счетчика папки " + refreshFolder.name + ": " + end.Subtract(start).TotalMilliseconds + "мс");
                }

            } catch (Exception e) {
                // A failed query shows its message in place of the counter. The font is left
                // unchanged.
                nodeText += "(" + e.Message + ")";
            }

            // Trailing spaces are added on every refresh; the Trim above removes them again next
            // time.
            node.Text = nodeText+"     ";
        }

        /// <summary>
        /// Заполнение по указанному фрагменту разметки комбобокса для online-поиска.
        /// </summary>
        /// <param name="localOrgType">Тип учреждения: ТОФК,ФС,ЛС</param>
        public void fillOnlineServiceElements(XmlNodeList onlineServiceNodes, ToolStripComboBox OnlineSearchBox, string localOrgType) {
            // сброс старых значений
            WebSearchHelpers.Clear();
            OnlineSearchBox.Items.Clear();
                        

            // Для поиска в дереве онлайн-сервисов
            TreeNode treenode = findNodeByTag(this.FoldersTree.Nodes, "ONLINESERVICE", false); // Вряд ли дерево будет большим, поэтому рекурсивный поиск не нужен
            // Идем по-новой
            foreach (XmlNode xnode in onlineServiceNodes) {
                if ( xnode.Name.Equals("URL")  ) {
                    String attrName = XmlUtil.getAttrValue(xnode, "Name");
                    String attrType = XmlUtil.getAttrValue(xnode, "Type");
                    String attrURL = XmlUtil.getAttrValue(xnode, "URL");                    
                    String attrShowInTree = XmlUtil.getAttrValue(xnode, "ShowInTree");
                    // отфильтровать по типу учреждения
                    String attrAbnType = XmlUtil.getAttrValue(xnode, "AbnType");
                    // An entry with no AbnType, or a call with a null localOrgType, passes the
                    // filter; otherwise the types must match exactly.
                    if (String.IsNullOrEmpty(attrAbnType) ||
                        localOrgType == null     ||
                        attrAbnType.Equals(localOrgType))
                    {

                        // A bookmark with ShowInTree other than "true" is neither put in the tree
                        // nor added to the combo box.
                        if (attrType.Equals("Bookmark") && attrShowInTree.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                            addBookmarkNode(treenode, attrName, attrURL);
                            continue;
                        }
                        if (attrType.Equals("Search")) {
                            addSearchDropdownItem(attrName, attrURL, OnlineSearchBox);
                        }
                    }
                }
            }
            // Если в комбобоксе есть значения, делаем активным первое из них
            if (OnlineSearchBox.Items.Count > 0) {
                OnlineSearchBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// добавление значения в комбобокс
        /// </summary>
        private void addSearchDropdownItem( String attrName, String attrURL, ToolStripComboBox OnlineSearchBox) {
            WebSearchHelpers.Add(attrName, attrURL);
            OnlineSearchBox.Items.Add(attrName);
        }

        /// <summary>
        /// добавление папочек в дерево папок
        /// </summary>
        private void addBookmarkNode( TreeNode onlinenode, String attrName, String attrURL) {
            if ( onlinenode == null ) {
                return;
            }
            TreeNode child = onlinenode.Nodes.Add( attrName );
            // The "URL " prefix marks the node as a link. The first word of this Tag is looked up
            // as a folder in setTreeFolderIcon.
            child.Tag = "URL " + attrURL;
            child.ForeColor = System.Drawing.Color.Blue;
        }
    }

public class IconsCache
    {

        protected const String NO_ICON = "spacer.gif";

        // extend the Icon class to allow extraction of any number of icons
        // from a dll file
        [System.Runtime.InteropServices.DllImport("Shell32", EntryPoint = "ExtractIconEx")]
        public static extern int ExtractIconEx(string sFile, int iIndex, out IntPtr piLargeVersion, out IntPtr piSmallVersion, int amountIcons);

        [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "DestroyIcon")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        //кеш иконок, загруженных из сборки
        protected Dictionary<String, Bitmap> iconsCache = new Dictionary<string, Bitmap>();
        //кеш иконок, загруженных из операционной системы
        protected static Dictionary<String, Bitmap> exeIconsCache = new Dictionary<string, Bitmap>();

        //папка с иконками
        public static String IMG_PATH = Application.StartupPath + "/images/";

        public IconsCache()
        {
        }

        /// <summary>
        /// Получить иконку по имени файла изображения.
        /// </summary>
        /// <param name="filename">Имя файла.</param>
        /// <returns>Картинка</returns>
        public Bitmap getIcon(String filename)
        {
            // Backslashes are made into forward slashes so both path forms share one cache key.
            // The key is the lowercased path, but the file itself is looked up with the original
            // case.
            filename = filename.Replace('\\','/');
            String lowerFilename = filename.ToLower();
            Bitmap image = null;
            try
            {
                image = iconsCache[lowerFilename];
            }
            catch (Exception)
            {
                // no such image in the cache - no error
            }

            if (image != null)
            {
                return image;
            }

            if (System.IO.File.Exists(IMG_PATH + filename))
            {
                image = loadBitmapNoLock(IMG_PATH + filename);
                iconsCache.Add(lowerFilename, image);
                return image;
            }

            // Missing files are cached as EMPTY_ICON, so the disk is checked only once for each
            // name, and callers share that one bitmap.
            iconsCache.Add(lowerFilename, EMPTY_ICON);
            return EMPTY_ICON;
        }

        public Bitmap getIconForFileName(String filename, bool largeIcon)
        {
            Bitmap image = null;
            // Only the extension is passed to the shell, but the cache key is the full,
            // case-sensitive file name, so every distinct name gets its own entry.
            String extension = System.IO.Path.GetExtension(filename.ToLower());

            try
            {
                image = iconsCache[filename];
            }
            catch (Exception)
            {
                // no such image in the cache - no error
            }

            if (image != null)
            {
                return image;
            }

            Icon iconUsed = ShellUtils.GetFileIcon(extension, largeIcon);
            if (iconUsed != null)
            {
                image = iconUsed.ToBitmap();
                iconsCache.Add(filename, image);
                return image;
            }

            iconsCache.Add(filename, EMPTY_ICON);
            return EMPTY_ICON;
        }


        public static Bitmap getIconForExe(String filename, bool smallSize)
        {
            //icon is destinguished by filename and small/large size
            String lowerFilename = filename + (smallSize?"_SMALL":"_BIG");
            Bitmap image = null;
            try
            {
                image = exeIconsCache[lowerFilename];
            }
            catch (Exception)
            {
                // no such image in the cache - no error
            }

            if (image != null)
            {
                return image;
            }

            IntPtr dummyLargeIcon;
            IntPtr dummySmallIcon;

            // Only the first icon, index 0, is extracted from the file.
            IconsCache.ExtractIconEx(filename, 0, out dummyLargeIcon, out dummySmallIcon, 1);

            IntPtr iconHandle = smallSize ? dummySmallIcon : dummyLargeIcon;
            if (iconHandle != IntPtr.Zero) {
                Icon smallIcon = Icon.FromHandle(iconHandle);
                image = smallIcon.ToBitmap();
            } else {
                image = EMPTY_ICON;
            }
            if (dummyLargeIcon != IntPtr.Zero) DestroyIcon(dummyLargeIcon);
            if (dummySmallIcon != IntPtr.Zero) DestroyIcon(dummySmallIcon);
            exeIconsCache.Add(lowerFilename, image);
            return image;
        }

        
        /// <summary>
        /// Получить единичку по имени файла, дополнив его размером.
        /// </summary>
        /// <param name="filename">Имя файла.</param>
        /// <param name="size">Дополняющий размер.</param>
        /// <returns>Картинка</returns>
        public Bitmap getIcon(String filename, int size) {
            // For example, ("doc.png", 16) looks up "16x16/doc.png" under IMG_PATH.
            filename = size.ToString() + "x" + size.ToString() + "/" + filename;
            return getIcon(filename);
        }

        public static Bitmap EMPTY_ICON = new Bitmap(16, 16);

        public static Bitmap loadBitmapNoLock(string filename)
        {
            // Copying into a new Bitmap and disposing the source releases the file handle, so the
            // image file is not held open.
            using (Bitmap src = new Bitmap(filename))
            {
                return new Bitmap(src);
            }
        }



    }

    public class XsltDocTransformer
    {
        /// <summary>
        /// A relative path, so it is resolved against the current working directory, not the
        /// program folder.
        /// </summary>
        public static String PREVIEW_XSLT_FOLDER = "." + System.IO.Path.DirectorySeparatorChar + "forms" + System.IO.Path.DirectorySeparatorChar;
        //кеш скомпилированных xslt-шаблонов
        public static Dictionary<String, System.Xml.Xsl.XslCompiledTransform> xsltCache = new Dictionary<string,System.Xml.Xsl.XslCompiledTransform>();

        //для записи в файл просмотра
        protected static System.Text.Encoding enc1251 = System.Text.Encoding.GetEncoding(1251);

        public static bool transformDocument(String xmlDoc, IGenericArmDocument doc, bool preview)
        {
            return transformDocument(xmlDoc, doc, preview, preview ? "preview.htm" : "view.htm");
        }

        /// <summary>
        /// Построение файла просмотра и предварительного просмотра
        /// </summary>
        public static bool transformDocument(IGenericArmDocument doc, bool preview)
        {
            return transformDocument(doc, preview, preview ? "preview.htm" : "view.htm");
        }

        /// <summary>
        /// Построение отображения документа
        /// </summary>
        /// <param name="doc">Отображаемый документ</param>
        /// <param name="preview">true - построение файла предварительного просмотра, false - просмотра</param>
        /// <param name="outFileName">Имя файла, в который записывается результат XSLT-преобразования</param>
        public static bool transformDocument(IGenericArmDocument doc, bool preview, String outFileName) {
            String xmlDoc = doc.getDocContentXML();
            return transformDocument(xmlDoc, doc, preview, outFileName);
        }
        
        /// <summary>
        /// Построение отображения документа, с указанием имени выходного файла
        /// </summary>
        /// <param name="xmlDoc">Содержимое документа</param>
        /// <param name="doc">Отображаемый документ</param>
        /// <param name="preview">true - построение файла предварительного просмотра, false - просмотра</param>
        /// <param name="outFileName">Имя файла, в который записывается результат XSLT-преобразования</param>
        public static bool transformDocument(String xmlDoc, IGenericArmDocument doc, bool preview,String outFileName) {
            String xml = xmlDoc;
            if (String.IsNullOrEmpty(xml)) {
                RennefenLogger.warn("Попытка отобразить пустой документ!");
                return false;
            }

            // Chosen before the try block, so an exception from getXsltTemplate goes to the caller
            // and no error page is written.
            String xsltName = getXsltTemplate(doc, preview);

            try {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;

                System.Xml.XmlReader r = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings);
                System.Xml.Xsl.XslCompiledTransform transform = null;
                try {
                    transform = xsltCache[xsltName];
                } catch (Exception) { }
                if (transform == null) {
                    transform = new System.Xml.Xsl.XslCompiledTransform();
                    // XsltSettings(true, true) enables the document() function and embedded script
                    // in templates.
                    transform.Load(PREVIEW_XSLT_FOLDER + xsltName, new System.Xml.Xsl.XsltSettings(true, true), null);
                    xsltCache.Add(xsltName, transform);
                }
                // Passing a null encoding lets the writer use UTF-8 by default. On failure, the
                // exception message is written to the same file, so the viewer shows the error in
                // place of the document.
                using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(GenericArmEngine.TempPath + "/"+outFileName, null))
                {
                    transform.Transform(r, null, writer);
                    writer.Close();
                }
            } catch (Exception e) {
                RennefenLogger.error("Ошибка XSLT-преобразования", e);

                try {
                    using (StreamWriter Out = new StreamWriter( GenericArmEngine.TempPath + System.IO.Path.DirectorySeparatorChar + outFileName))
                    {
                        Out.Write(e.Message);
                        Out.Close();
                    }
                } catch (Exception ei) {
                    RennefenLogger.error("Ошибка формирования страницы с ошибкой:)", ei);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Построение отображения документа в виде строки
        /// </summary>
        /// <param name="xmlDoc">xml-представление документа</param>
        /// <param name="doc">Отображаемый документ</param>
        /// <returns>результат преобразования или текст ошибки</returns>
        public static string transformDocumentToString(String xmlDoc, IGenericArmDocument doc, bool preview)
        {
            String xml = xmlDoc;
            if (String.IsNullOrEmpty(xml))
            {
                return "";
            }

            // Always picks the preview template; the preview argument is not used.
            String xsltName = getXsltTemplate(doc,true);

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;

                System.Xml.XmlReader r = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings);
                System.Xml.Xsl.XslCompiledTransform transform = null;
                try
                {
                    transform = xsltCache[xsltName];
                }
                catch (Exception) { }
                if (transform == null)
                {
                    transform = new System.Xml.Xsl.XslCompiledTransform();
                    transform.Load(PREVIEW_XSLT_FOLDER + xsltName, new System.Xml.Xsl.XsltSettings(true, true), null);
                    xsltCache.Add(xsltName, transform);
                }

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    transform.Transform(r, null, ms);
                    ms.Position = 0;
                    // The output is decoded as Windows-1251, so the template is expected to emit
                    // that encoding.
                    return enc1251.GetString(ms.ToArray());
                }

            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Возвращает имя xslt-шаблона для указанного документа
        /// </summary>
        /// <param name="doc">Документ</param>
        /// <param name="preview">предварительный просмотр</param>
        private static string getXsltTemplate(IGenericArmDocument doc, bool preview) {

            // Fallback order, from most to least specific: type_code_version, type_code, type,
            // then DEFAULT. For example, a preview of type "PP" with code "1" and version "2"
            // first tries "PP_1_2.preview.xslt".
            String endWord = preview ? ".preview.xslt" : ".xslt";

            //Первый вариант - Тип документа, его код и версия. Для случая перекомова документов разных версий
            String fileName = doc.docType + "_" + doc.Code + "_" + doc.version+endWord; // для случая различных документов одного типа, но с различными шаблонами
            if (!System.IO.File.Exists(PREVIEW_XSLT_FOLDER + fileName)) {
                //второй вариант используется, если не создали версионности
                fileName = doc.docType + "_" + doc.Code + endWord;
            }
            if (!System.IO.File.Exists(PREVIEW_XSLT_FOLDER + fileName)) {
                fileName = doc.docType + endWord; // для случая одинакового отображения всех документов этого типа
            }

            if (!System.IO.File.Exists(PREVIEW_XSLT_FOLDER + fileName)) {
                fileName = "DEFAULT" + endWord; // для случая, когда нет других шаблонов
            }

            return fileName;

        }

    }
}
