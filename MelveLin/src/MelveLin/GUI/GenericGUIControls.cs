/*
 * Wires WinForms toolbar, menu and context-menu items to named actions and builds those menus and
 * toolbars from XML files. The static fill methods create items whose Tag holds "ActionName
 * parameter" and take default tooltips from the action list. The join methods then parse each Tag,
 * register the item in the matching action's Controls and attach the shared actionDispatcher click
 * handler. Later, updateActionState walks every action's registered controls to set visibility,
 * enabled state and colours from the engine's evaluation of the selected documents. The join step
 * therefore has to run before state updates, because updateItemState also reads MainToolBar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.logic;
using Courier.NET.GUI;

namespace MelveLin.GUI
{
  /// <summary>
  /// Holds the toolbar, main menu, form and dispatcher given by joinGUIControlsToActions, so those
  /// fields stay null until that call.
  /// </summary>
  public class GenericGUIControls
  {
    public ToolStrip MainToolBar = null;
    public MenuStrip MainMenu = null;
    protected Form form1;
    public EventHandler actionDispatcher = null;
    public GenericArmEngine engine;

    public GenericGUIControls(GenericArmEngine engine)
    {
      this.engine = engine;
    }

    public virtual void updateActionState()
    {
      // The current selection is read once and shared by every action, so each action's state is
      // computed against the same documents.
      List<IGenericArmDocument> selectedDocs = GenericArmGUI.getInstance().getSelectedDocs();

      foreach (GenericArmAction action in GenericArmGUI.ActionList.Actions)
      {
        // The engine sets the action's enabled and advertised flags first, and the loop below only
        // copies them onto the action's joined controls.
        engine.calcActionState(action, selectedDocs);
			  foreach (object ctr in action.Controls)
			  {
				  if (ctr is ToolStripItem)
				  {
					  updateItemState(ctr as ToolStripItem, action);
				  }
				  else if (ctr is MenuItem)
				  {
					  updateItemState(ctr as MenuItem, action);
				  }
			  }
      }
      updateSeparatorsVisibility();
    }

    protected void updateSeparatorsVisibility()
    {
    }

    /// <summary>
    /// Menu items simply follow ActionEnabled for visibility. Other items are shown when
    /// HideInactiveButtons is off, and are hidden in simple mode when the action is not a
    /// simple-mode action or is document-oriented, unless it is advertised. For example, in simple
    /// mode a non-advertised document-oriented button stays hidden even when enabled.
    /// </summary>
    protected void updateItemState(ToolStripItem item, GenericArmAction action)
    {
      if (!(item is ToolStripMenuItem))
      {
        item.Visible = GenericArmGUI.HideInactiveButtons ? action.ActionEnabled : true;
        if (this.engine.IsSimpleMode && !action.SimpleMode
          && !action.ActionAdvertised)
        {
          item.Visible = false;
        }
        if (this.engine.IsSimpleMode && action.isDocOriented()
          && !action.ActionAdvertised)
        {
          item.Visible = false;
        }
        // A hidden item leaves this method at once, so its Enabled and ForeColor keep their
        // previous values until it becomes visible again.
        if (!item.Visible)
          return;
        // The advertised background image and bold font are used only outside simple mode, and
        // null resets both on items that are no longer advertised.
        bool useBGcolor = action.ActionAdvertised && !this.engine.IsSimpleMode;
        if (useBGcolor)
        {
          item.BackColor = Color.Transparent;
          item.BackgroundImageLayout = ImageLayout.Stretch;
        }
        item.Overflow = action.ActionAdvertised ? ToolStripItemOverflow.AsNeeded : ToolStripItemOverflow.Never;
        item.BackgroundImage = useBGcolor ? GenericArmGUI.iconsCache.getIcon("bg_advertised.png", 32) : null;
        item.Font = useBGcolor ? GenericArmGUI.BoldToolbarFont : null;
      }
      else
      {
        item.Visible = action.ActionEnabled;
      }
      item.Enabled = action.ActionEnabled;
      item.ForeColor = action.ActionAdvertised ? CustomColorPalette.AdvertisedActionColor : MainToolBar.ForeColor;
    }

    #region GUI handling

    /// <summary>
    /// Rebuilds the split button's drop-down from utility nodes, keeping each utility whose type
    /// list matches abnType. An item is enabled only when the utility's file is available.
    /// </summary>
    public void fillUtilityMenuItems(XmlNodeList nodes, string abnType, ToolStripSplitButton utilsItem)
    {
      if (utilsItem == null)
        return;
      utilsItem.DropDownItems.Clear();
      foreach (XmlNode nrun in nodes)
      {
        UtilityRunner runner = new UtilityRunner(nrun);
        // An empty abnType on either side matches everything. Otherwise the utility's comma list
        // must contain abnType exactly, with no trimming, so "A,B" matches "B" but "A, B" does
        // not.
        bool isUtilApplicableForInitiative = string.IsNullOrEmpty(abnType) || string.IsNullOrEmpty(runner.abnType)
            || new List<string>(runner.abnType.Split(',')).Contains(abnType);
        if (isUtilApplicableForInitiative)
        {
          ToolStripItem itemUtil = new ToolStripMenuItem(runner.title);
          itemUtil.ForeColor = CustomColorPalette.MainForeColor;
          itemUtil.Enabled = runner.isFileAvailable();
          itemUtil.Click += actionDispatcher;
          // The gear icon is the default and is kept for disabled items. Enabled items replace it
          // below with the executable's own icon or the configured icon.
          itemUtil.ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex(@"gear.png");
          if (itemUtil.Enabled)
          {
            if (runner.iconFileName == @"exe")
            {
              try
              {
                itemUtil.Image = Courier.NET.GUI.IconsCache.getIconForExe(runner.fname, true);
                itemUtil.ImageScaling = ToolStripItemImageScaling.None;
              }
              catch (Exception)
              {
                // A failure to extract the icon is only logged, so the item keeps the gear image
                // index and stays usable.
                RennefenLogger.warn("Не удалось извлечь иконку из исполнимого файла " + runner.fname);
              }
            }
            else
            {
              itemUtil.ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex(runner.iconFileName);
            }
          }
          // The tag follows the "action parameter" form, so the dispatcher sees action RUN_UTIL
          // with the utility name as its parameter.
          itemUtil.Tag = "RUN_UTIL " + runner.name;
          utilsItem.DropDownItems.Add(itemUtil);
        }
      }
    }

    protected void updateItemState(MenuItem item, GenericArmAction action)
    {
      item.Visible = action.ActionEnabled;
    }

    /// <summary>
    /// Stores the form, bars and dispatcher, then joins the DocList context menu, the toolbar and
    /// every top-level main-menu item in that order.
    /// </summary>
    public void joinGUIControlsToActions(Form form, EventHandler actionDispatcher, ToolStrip MainToolBar, MenuStrip MainMenu)
    {
      form1 = form;
			this.MainToolBar = MainToolBar;
			this.MainMenu = MainMenu;
      this.actionDispatcher = actionDispatcher;
      // The form must contain a control named DocList somewhere in its tree. If it has none,
      // indexing the empty Find result throws.
      Control listResults = form1.Controls.Find("DocList", true)[0];

      if (listResults.ContextMenuStrip != null)
        joinToolStripItems(listResults.ContextMenuStrip, true);

      joinToolStripItems(MainToolBar, false);

      foreach (ToolStripMenuItem item in MainMenu.Items)
      {
        joinToolStripMenuItem(item, true);
      }
    }

    protected void joinContextMenuItems(ContextMenuStrip menu)
    {
      foreach (MenuItem item in menu.Items)
      {
        joinMenuItem(item);
      }
    }

    /// <summary>
    /// The Tag text before the first space names the action, so "EXPORT xls" resolves to EXPORT.
    /// Drop-down items that are not ToolStripMenuItem are joined here, and an unknown action is
    /// logged and replaced by a DefaultAbsentAction.
    /// </summary>
    protected void joinToolStripItems(ToolStrip toolstrip, bool isMenu)
    {
      Form mainForm = GenericArmGUI.mainForm;
      foreach (ToolStripItem item in toolstrip.Items)
      {
        if (item is ToolStripSplitButton)
        {
          if ((item as ToolStripSplitButton).HasDropDownItems)
            foreach (ToolStripItem subItem in (item as ToolStripSplitButton).DropDownItems)
            {
              if (subItem is ToolStripMenuItem)
              {
                // Menu-type drop-down items go through joinToolStripMenuItem, which shows a
                // warning dialog for an unknown action and skips the item instead of using a
                // placeholder.
                joinToolStripMenuItem(subItem as ToolStripMenuItem);
              }
              else
              {
                if (mainForm != null)
                  subItem.ForeColor = mainForm.ForeColor;
                if (subItem.Tag != null)
                {
                  string actionName = subItem.Tag.ToString();
                  if (!string.IsNullOrEmpty(actionName))
                  {
                    int pos = actionName.IndexOf(' ');
                    // A tag that starts with a space gives pos 0, so the whole tag is used as the
                    // name.
                    if (pos > 0)
                      actionName = actionName.Substring(0, pos);
                    GenericArmAction act = GenericArmGUI.ActionList.getAction(actionName);
                    if (act == null)
                    {
                      RennefenLogger.warn("Для действия [" + actionName + "] не найдено описание!");
                      act = new DefaultAbsentAction();
                    }
                    act.Controls.Add(subItem);
                    subItem.Click += actionDispatcher;
                    subItem.ImageScaling = ToolStripItemImageScaling.None;
                    try
                    {
                        if (FoldersTreeView.useTreeIcons)
                            subItem.Image = GenericArmGUI.iconsCache.getIcon(act.getIconName(subItem.Tag as string), 16);
                    }
                    catch { }
                    // Items without a parameter always take the action's description.
                    // Parameterised items keep any tooltip they already have.
                    if (pos < 0 || string.IsNullOrEmpty(subItem.ToolTipText))
                      subItem.ToolTipText = act.Description;
                  }
                }
              }
            }
        }
        else if (item is ToolStripDropDownButton)
        {
          if ((item as ToolStripDropDownButton).HasDropDownItems)
            foreach (ToolStripItem subItem in (item as ToolStripDropDownButton).DropDownItems)
            {
              if (mainForm != null)
                subItem.ForeColor = mainForm.ForeColor;
              if (subItem.Tag != null)
              {
                string actionName = subItem.Tag.ToString();
                if (!string.IsNullOrEmpty(actionName))
                {
                  int pos = actionName.IndexOf(' ');
                  if (pos > 0)
                    actionName = actionName.Substring(0, pos);
                  GenericArmAction act = GenericArmGUI.ActionList.getAction(actionName);
                  if (act == null)
                  {
                    RennefenLogger.warn("Для действия [" + actionName + "] не найдено описание!");
                    act = new DefaultAbsentAction();
                  }
                  act.Controls.Add(subItem);
                  subItem.Click += actionDispatcher;
                  subItem.ImageScaling = ToolStripItemImageScaling.None;
                  try
                  {
                      if (FoldersTreeView.useTreeIcons)
                        subItem.Image = GenericArmGUI.iconsCache.getIcon(act.getIconName(subItem.Tag as string), 16);
                  }
                  catch { }
                  if (pos < 0 || string.IsNullOrEmpty(subItem.ToolTipText))
                    subItem.ToolTipText = act.Description;
                }
              }
            }
        }

        // A top-level item with an unknown action gets a warning dialog and stays unjoined. Icon
        // size is 16 for menus and 32 for toolbars.
        if (mainForm != null)
          item.ForeColor = mainForm.ForeColor;
        if (item.Tag == null)
          continue;
        string s = item.Tag.ToString();
        if (String.IsNullOrEmpty(s))
          continue;
        if (s.IndexOf(' ') > 0)
          s = s.Substring(0, s.IndexOf(' '));
        GenericArmAction action = GenericArmGUI.ActionList.getAction(s);
        if (action == null)
        {
          GenericArmGUI.getInstance().showWarningMessage("Для действия [" + s + "] не найдено описание!");
          continue;
        }
        RennefenLogger.infoDevMode("Добавляем действие к кнопке " + (item.Tag != null ? item.Tag.ToString() : ""));
        try
        {
            item.Image = GenericArmGUI.iconsCache.getIcon(action.getIconName(item.Tag as string), isMenu ? 16 : 32);
        }
        catch { }
        item.ToolTipText = action.Description;
        // A drop-down button itself is never registered or given a click handler, and only its
        // sub-items act. For a split button, ButtonClick is used so that opening the arrow part
        // does not dispatch the action.
        if (!(item is ToolStripDropDownButton))
        {
          action.Controls.Add(item);
          if (item is ToolStripSplitButton)
            (item as ToolStripSplitButton).ButtonClick += actionDispatcher;
          else
            item.Click += actionDispatcher;
        }
      }
    }

    /// <summary>
    /// Children are joined first, depth-first, and then the item itself. An untagged item still has
    /// its children joined.
    /// </summary>
    protected void joinMenuItem(MenuItem ctrl)
    {
      if (ctrl.MenuItems != null)
        foreach (MenuItem item in ctrl.MenuItems)
        {
          joinMenuItem(item);
        }
      if (ctrl.Tag == null)
        return;
      string s = ctrl.Tag.ToString();
      if (String.IsNullOrEmpty(s))
        return;
      if (s.IndexOf(' ') > 0)
        s = s.Substring(0, s.IndexOf(' '));
      GenericArmAction action = GenericArmGUI.ActionList.getAction(s);
      if (action == null)
      {
        RennefenLogger.warn("Для действия [" + s + "] не найдено описание!");
        action = new DefaultAbsentAction();
      }
      action.Controls.Add(ctrl);
      ctrl.Click += actionDispatcher;
    }

    /// <summary>
    /// Recurses into every drop-down sub-item before joining this item. Top-level main-menu items
    /// keep their own fore colour, while nested ones take the main form's.
    /// </summary>
    public void joinToolStripMenuItem(ToolStripDropDownItem ctrl, bool isMainMenuTopLevelItem = false)
    {
      Form mainForm = GenericArmGUI.mainForm;
      if (ctrl != null)
        foreach (ToolStripItem item in ctrl.DropDownItems)
        {
          if (item is ToolStripDropDownItem)
          {
            joinToolStripMenuItem(item as ToolStripDropDownItem);
          }
        }
      if (mainForm != null && !isMainMenuTopLevelItem)
        ctrl.ForeColor = mainForm.ForeColor;
      if (ctrl.Tag == null)
        return;
      string s = ctrl.Tag.ToString();
      if (String.IsNullOrEmpty(s))
        return;
      int pos = s.IndexOf(' ');
      if (pos > 0)
        s = s.Substring(0, pos);
      GenericArmAction action = GenericArmGUI.ActionList.getAction(s);
      if (action == null)
      {
        // An unknown action shows a warning dialog and leaves the item unregistered, with no
        // dispatcher attached.
        GenericArmGUI.getInstance().showWarningMessage("Для действия [" + s + "] не найдено описание!");
        return;
      }
      action.Controls.Add(ctrl);
      ctrl.Click += actionDispatcher;
      ctrl.ImageScaling = ToolStripItemImageScaling.None;
      try
      {
          if (FoldersTreeView.useTreeIcons)
            ctrl.Image = GenericArmGUI.iconsCache.getIcon(action.getIconName(ctrl.Tag as string), 16);
      }
      catch { }
      if (pos < 0 || string.IsNullOrEmpty(ctrl.ToolTipText))
        ctrl.ToolTipText = action.Description;
    }

    /// <summary>
    /// Searches only the top-level toolbar items and returns the first split button whose Tag is a
    /// string equal to tagName, or null.
    /// </summary>
    public ToolStripSplitButton findSplitBtnInToolBar(string tagName)
    {
      foreach (ToolStripItem item in MainToolBar.Items)
      {
        if (item is ToolStripSplitButton
          && tagName.Equals(item.Tag))
        {
          return item as ToolStripSplitButton;
        }
      }
      return null;
    }

    /// <summary>
    /// Adds a drop-down entry tagged "actionName param", for example "EXPORT xls" under the EXPORT
    /// split button. It returns null when no such button exists, and a bold font marks the default
    /// choice.
    /// </summary>
    public ToolStripItem addSubActionInToolBar(string actionName, string param, string title, bool isDefault)
    {
      ToolStripSplitButton btn = findSplitBtnInToolBar(actionName);
      if (btn == null)
        return null;
      ToolStripItem it = btn.DropDown.Items.Add(title);
      it.Tag = actionName + " " + param;
      if (isDefault)
        it.Font = new Font(it.Font, System.Drawing.FontStyle.Bold);
      return it;
    }

    #endregion

    #region Настройка меню и панели инструментов по файлам

    /// <summary>
    /// The file's root element must be ContextMenu or an exception is thrown. Each MenuItem node
    /// under it becomes an item, recursively.
    /// </summary>
    public static void fillContextMenu(ToolStripItemCollection menuItems, string fileName, GenericArmActions actions)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(fileName);
      if (doc.DocumentElement.Name != @"ContextMenu")
        throw new Exception(@"Главный тэг файла " + Path.GetFileName(fileName) + " должен быть ContextMenu, найден " + doc.DocumentElement.Name);
      List<XmlNode> items = XmlUtil.getSubnodesByTag(doc.DocumentElement, @"MenuItem");
      foreach (XmlNode itemNode in items)
      {
        addMenuItem(menuItems, itemNode, actions);
      }
    }

    /// <summary>
    /// A Button with a Name attribute moves an existing code-defined item with that name, and
    /// unmatched names are skipped silently. Other buttons become split buttons when they have
    /// MenuItem children and plain buttons otherwise.
    /// </summary>
    public static void fillToolBar(ToolStrip toolBar, string fileName, GenericArmActions actions)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(fileName);
      if (doc.DocumentElement.Name != @"ToolBar")
        throw new Exception("Главный тэг файла " + Path.GetFileName(fileName) + " должен быть ToolBar, найден " + doc.DocumentElement.Name);
      List<XmlNode> items = XmlUtil.getSubnodesByTag(doc.DocumentElement, "Button");
      foreach (XmlNode itemNode in items)
      {
        string toolbarItemName = XmlUtil.getAttrValue(itemNode, @"Name");
        if (!string.IsNullOrEmpty(toolbarItemName))
        { // ссылка на лежащую в коде стандартную кнопку
          foreach (ToolStripItem existingItem in toolBar.Items)
          {
            if (existingItem.Name == toolbarItemName)
            {
              // Inserting at Count - 1 puts the item just before whatever is currently last, so
              // with five items it lands at index 4.
              toolBar.Items.Insert(toolBar.Items.Count - 1, existingItem); // вставляем перед отображением версии
              break;
            }
          }
          continue;
        }
        string text = XmlUtil.getAttrValue(itemNode, @"Text");
        if (text == "-")
        {
          toolBar.Items.Add(@"-");
          continue;
        }
        List<XmlNode> subItems = XmlUtil.getSubnodesByTag(itemNode, "MenuItem");
        ToolStripItem item1 = subItems.Count > 0 ? (ToolStripItem)(new ToolStripSplitButton()) : new ToolStripButton();
        item1.Text = XmlUtil.getAttrValue(itemNode, @"Text");
        // Assigning Owner places the new item on the toolbar, and no Items.Add call follows.
        item1.Owner = toolBar;

        ToolStripItem item = item1;
        string itemTag = XmlUtil.getAttrValue(itemNode, @"Action");
        item.Tag = itemTag;
        string toolTip = XmlUtil.getAttrValue(itemNode, @"ToolTip");
        if (XmlUtil.getAttrValue(itemNode, @"Alignment", @"Left") == @"Right")
        {
          item.Alignment = ToolStripItemAlignment.Right;
        }
        // Only the first word of the Action tag is looked up, and the tooltip stays empty when
        // that action is unknown.
        if (string.IsNullOrEmpty(toolTip) && !string.IsNullOrWhiteSpace(itemTag)) // тогда джойним на ходу тут ToolTip из действия
        {
          string[] sa = itemTag.Split(' ');
          GenericArmAction action = actions.getAction(sa[0]);
          if (action != null)
            toolTip = action.Description;
        }
        item.ToolTipText = toolTip;
        item.ImageScaling = ToolStripItemImageScaling.None;
        item.TextImageRelation = TextImageRelation.ImageAboveText;

        foreach (XmlNode subItemNode in subItems)
        {
          addMenuItem(((ToolStripSplitButton)item).DropDownItems, subItemNode, actions);
        }
      }
    }

    /// <summary>
    /// Iterating backwards keeps the indices of unvisited items valid while removing. Items tagged
    /// with a non-empty value and all separators are removed, and untagged items stay.
    /// </summary>
    public static void clearContextMenu(ContextMenuStrip menu)
    {
      for (int i = menu.Items.Count - 1; (i >= 0); i--)
      {
        ToolStripItem item = menu.Items[i];
        if (item.Tag != null && (item.Tag as string) != @"" || item is ToolStripSeparator)
          menu.Items.Remove(item);
      }
    }

    /// <summary>
    /// Removes every item with a non-empty string tag except FIND. Untagged, code-defined items
    /// such as the version display survive for fillToolBar to reposition.
    /// </summary>
    public static void clearToolBar(ToolStrip toolBar)
    {
      for (int i = toolBar.Items.Count - 1; (i >= 0); i--)
      {
        ToolStripItem item = toolBar.Items[i];
        string tag = item.Tag as string;
        if (!string.IsNullOrEmpty(tag) && tag != @"FIND")
          toolBar.Items.Remove(item);
      }
    }

    /// <summary>
    /// Creates the item from Text and Action, fills a missing tooltip from the action's
    /// description, and recurses into MenuItem children only when the created item is a
    /// ToolStripMenuItem.
    /// </summary>
    private static void addMenuItem(ToolStripItemCollection menuItems, XmlNode itemNode, GenericArmActions actions)
    {
      string text = XmlUtil.getAttrValue(itemNode, @"Text");
      string tag = XmlUtil.getAttrValue(itemNode, @"Action");
      ToolStripItem item = menuItems.Add(text);
      item.Tag = tag;

      string toolTip = XmlUtil.getAttrValue(itemNode, @"ToolTip");
      if (string.IsNullOrEmpty(toolTip) && !string.IsNullOrWhiteSpace(tag)) // тогда джойним на ходу тут ToolTip из действия
      {
        string[] sa = tag.Split(' ');
        GenericArmAction action = actions.getAction(sa[0]);
        if (action != null)
          toolTip = action.Description;
      }
      item.ToolTipText = toolTip;
      List<XmlNode> subItems = XmlUtil.getSubnodesByTag(itemNode, "MenuItem");
      if (subItems.Count > 0)
      {
        ToolStripItemCollection subItemCollec = null;
        if (item is ToolStripMenuItem)
          subItemCollec = (item as ToolStripMenuItem).DropDownItems;
        if (subItemCollec != null)
          foreach (XmlNode subItemNode in subItems)
          {
            addMenuItem(subItemCollec, subItemNode, actions);
          }
      }
    }
    #endregion
  }
}
