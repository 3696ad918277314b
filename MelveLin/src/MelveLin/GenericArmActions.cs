/*
 * Loads actions from an XML file, one per element child of the root, and keeps each in an ordered
 * list, a by-name lookup and, when it has an icon, an icon map. performAction takes a string such
 * as "NAME params", finds the action by name and marks the name as running while it executes. The
 * name stays marked until execute returns or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;

namespace MelveLin
{
    /// <summary>
    /// Список действий АРМа, загружаемый из XML-файла действий: каждый дочерний элемент корня
    /// (кроме комментариев) описывает одно действие (см. GenericArmAction.loadFromXML).
    /// </summary>
    public class GenericArmActions
    {
        /// <summary>
        /// These two collections must stay in step; addAction is the only method here that changes
        /// them.
        /// </summary>
        protected List<GenericArmAction> actions = new List<GenericArmAction>();
        protected Dictionary<string, GenericArmAction> actionsByName = new Dictionary<string, GenericArmAction>();

        /// <summary>
        /// Иконки действий по имени действия (для журнала истории документов).
        /// </summary>
        public Dictionary<string, string> actionIcons = new Dictionary<string, string>();

        public GenericArmEngine GenericEngine { get; set; }

        public GenericArmActions(GenericArmEngine engine)
        {
            GenericEngine = engine;
        }

        public List<GenericArmAction> Actions
        {
            get { return actions; }
        }

        public GenericArmAction getAction(string actionName)
        {
            GenericArmAction action;
            // A null name returns null instead of reaching TryGetValue, which would throw on a
            // null key.
            if (actionName != null && actionsByName.TryGetValue(actionName, out action))
                return action;
            return null;
        }

        /// <summary>
        /// Новое действие для очередного элемента файла (в Courier.NET - CourierAction).
        /// </summary>
        protected virtual GenericArmAction createAction()
        {
            return new Courier.NET.engine.CourierAction(this);
        }

        public void loadFromXML(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external resources that the file refers
            // to.
            doc.XmlResolver = null;
            doc.Load(fileName);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Comments, whitespace and other non-element nodes create no action.
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                GenericArmAction action = createAction();
                action.loadFromXML(node);
                addAction(action);
            }
            RennefenLogger.info("Загружено действий: " + actions.Count + " из " + Path.GetFileName(fileName));
        }

        /// <summary>
        /// Добавляет действие; действие с тем же именем заменяет прежнее.
        /// </summary>
        public void addAction(GenericArmAction action)
        {
            // A later action with the same tag replaces the earlier one and moves to the end of
            // the list. For example, loading A, B, A gives the order B, A.
            GenericArmAction old = getAction(action.ActionTagName);
            if (old != null)
                actions.Remove(old);
            actions.Add(action);
            actionsByName[action.ActionTagName] = action;
            string icon = action.getIconName(null);
            if (!string.IsNullOrEmpty(icon))
                actionIcons[action.ActionTagName] = icon;
        }

        /// <summary>
        /// Выполнение действия по строке "ИМЯ параметры".
        /// </summary>
        public bool performAction(string actionWithParams)
        {
            if (string.IsNullOrEmpty(actionWithParams))
                return false;
            string name = actionWithParams.Trim();
            string param = "";
            int pos = name.IndexOf(' ');
            // The split is at the first space, and params are trimmed. For example, "PRINT  a b"
            // gives the name "PRINT" and the params "a b".
            if (pos > 0)
            {
                param = name.Substring(pos + 1).Trim();
                name = name.Substring(0, pos);
            }
            GenericArmAction action = getAction(name);
            if (action == null)
            {
                RennefenLogger.warn("Для действия [" + name + "] не найдено описание!");
                return false;
            }
            // This is a list, not a set. A nested run of the same name adds a second entry, and
            // each finally removes only one. So isRunning stays true until the outermost call
            // ends.
            running.Add(name);
            try
            {
                return action.execute(param);
            }
            finally
            {
                running.Remove(name);
            }
        }

        private readonly List<string> running = new List<string>();

        /// <summary>
        /// Выполняется ли сейчас действие name (например, страница, выбирающая свою папку).
        /// </summary>
        public bool isRunning(string name)
        {
            return running.Contains(name);
        }
    }
}
