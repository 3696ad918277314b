/*
 * Registers plugin types from the program's own assembly and from plugin DLLs. Each type is sorted
 * into a map by kind: document plugins by interface, document forms under a "type_code_version"
 * key, abonent cards under the abonent type, and abonent record classes under ABN_TYPE. Lookups
 * create new instances, give document plugins the engine (and the document, when one is passed)
 * and fall back from the full key to the bare type. register decides what wins when two types
 * share a key.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.VisualComponents;

namespace Courier.NET.engine
{
    /// <summary>
    /// Менеджер плагинов Courier.NET: документные плагины (тип, создание, редактирование, проверка,
    /// подпись, импорт, обмен) по ключу "тип_код_версия", формы документов и карточки организаций.
    /// </summary>
    public class CourierPluginsManager : GenericPluginsManager
    {
        protected Dictionary<string, Type> createPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> editPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> checkPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> signPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> importPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> exchangePlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> otherDocPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> docFormPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> abnFormPlugins = new Dictionary<string, Type>();

        /// <summary>
        /// Кроме Plugins/CourierPlugin*.dll, плагины самой программы
        /// </summary>
        public override void loadPlugins()
        {
            // Set for the whole load, so that forms instantiated below can tell loading is in
            // progress.
            pluginsLoadingInProgress = true;
            try
            {
                // The built-in assembly is loaded first, and a failure there is logged so that the
                // external plugins still load.
                loadPlugin(typeof(CourierPluginsManager).Assembly);
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка загрузки встроенных плагинов", ex);
            }
            base.loadPlugins();
            pluginsLoadingInProgress = false;
        }

        protected override void loadPlugin(Type type)
        {
            if (type.IsDefined(typeof(CourierDocPluginAttribute), true) || type.IsDefined(typeof(CourierPluginAttribute), true))
            {
                // Marked types that do not implement IGenericDocPlugin are skipped.
                if (typeof(IGenericDocPlugin).IsAssignableFrom(type))
                    addDocPlugin(type);
            }
            else if (type.IsDefined(typeof(CourierDocFormAttribute), true))
            {
                // Формы не рисуются, пока идет загрузка плагинов (pluginsLoadingInProgress)
                object form = Activator.CreateInstance(type);
                // A throwaway instance is created only to read DocType, DocCode and DocVersion,
                // then disposed. Only the type is kept.
                register(docFormPlugins, makeKey(propertyOf(form, "DocType"), propertyOf(form, "DocCode"), propertyOf(form, "DocVersion")), type);
                if (form is IDisposable) ((IDisposable)form).Dispose();
            }
            else if (type.IsDefined(typeof(CourierAbnFormAttribute), true)
                || (typeof(EditAbonentForm).IsAssignableFrom(type) && type != typeof(EditAbonentForm) && !type.IsAbstract))
            {
                // карточки абонентов - и без атрибута: наследники EditAbonentForm, по своему типу абонента
                object form = Activator.CreateInstance(type);
                // An unmarked EditAbonentForm subclass with an empty AbnType is skipped. A marked
                // one is registered even under "".
                string abnType = propertyOf(form, "AbnType") ?? "";
                if (abnType != "" || type.IsDefined(typeof(CourierAbnFormAttribute), true))
                    register(abnFormPlugins, abnType, type);
                if (form is IDisposable) ((IDisposable)form).Dispose();
            }
            else if (typeof(CourierAbonent).IsAssignableFrom(type) && type.GetField("ABN_TYPE") != null)
                abonentClasses[(string)type.GetField("ABN_TYPE").GetValue(null)] = type;
        }

        private static string propertyOf(object obj, string name)
        {
            System.Reflection.PropertyInfo pi = obj.GetType().GetProperty(name);
            object val = pi == null ? null : pi.GetValue(obj, null);
            // Null when the property is missing or its value is null; otherwise ToString of the
            // value.
            return val == null ? null : val.ToString();
        }

        protected override void addDocPlugin(Type type, IGenericDocPlugin plugin, string dt)
        {
            register(getMapFor(plugin), dt, type);
        }

        protected Dictionary<string, Type> getMapFor(IGenericDocPlugin plugin)
        {
            // The first matching interface decides the map. A plugin implementing both create and
            // edit lands only in createPlugins, so getEditDocPlugin does not return it.
            if (plugin is ICreateDocPlugin) return createPlugins;
            if (plugin is IImportDocPlugin) return importPlugins;
            if (plugin is IExchangeDocPlugin) return exchangePlugins;
            if (plugin is ICheckDocPlugin) return checkPlugins;
            if (plugin is ISignDocPlugin) return signPlugins;
            if (plugin is IEditDocPlugin) return editPlugins;
            if (plugin is IGenericArmDocumentPlugin) return docPlugins;
            return otherDocPlugins;
        }

        /// <summary>
        /// Регистрация по ключу: если ключ уже занят, остается более производный класс
        /// (плагин-наследник уточняет базовый), иначе - зарегистрированный позже
        /// </summary>
        protected static void register(Dictionary<string, Type> map, string key, Type type)
        {
            Type existing;
            // Registering the same type twice changes nothing.
            if (map.TryGetValue(key, out existing) && existing != type)
            {
                // Say A is registered. B : A replaces it silently. A arriving again while B is
                // held is ignored, because the derived class stays. An unrelated C replaces it
                // with a warning.
                if (existing.IsAssignableFrom(type) || !type.IsAssignableFrom(existing))
                {
                    if (!existing.IsAssignableFrom(type))
                        RennefenLogger.warn("Плагин " + type + " заменяет " + existing + " для " + key);
                    map[key] = type;
                }
                return;
            }
            map[key] = type;
        }

        protected static string makeKey(string docType, string code, string version)
        {
            // ("T", "5", "3") gives "T_5_3", ("T", "", "3") gives "T_3", and a null docType gives
            // "".
            string key = docType ?? "";
            if (!String.IsNullOrEmpty(code))
                key += "_" + code;
            if (!String.IsNullOrEmpty(version))
                key += "_" + version;
            return key;
        }

        /// <summary>
        /// Плагин из карты по типу/коду/версии (от точного ключа к типу), с движком
        /// </summary>
        protected IGenericDocPlugin findPlugin(Dictionary<string, Type> map, string docType, string code, string version)
        {
            if (docType == null)
                return null;
            IGenericDocPlugin plugin = getGenericDocPlugin(map, docType, code, version);
            if (plugin == null)
                return null;
            // A plugin found through one of its alias types is switched to that alias, so that it
            // works as the requested type.
            if (plugin.getPluginDocType() != docType && plugin.getPluginAliasTypes() != null && plugin.getPluginAliasTypes().Contains(docType))
                plugin.setPluginDocTypeToAlias(docType);
            // The engine is set on every lookup.
            plugin.setEngine(Engine);
            return plugin;
        }

        protected IGenericDocPlugin findPlugin(Dictionary<string, Type> map, CourierDocument doc)
        {
            if (doc == null)
                return null;
            IGenericDocPlugin plugin = findPlugin(map, doc.docType, doc.Code, doc.version);
            if (plugin != null)
                plugin.setDocument(doc);
            return plugin;
        }

        #region document plugins
        protected override IGenericArmDocumentPlugin getDocPlugin(string docType, string code, string version)
        {
            IGenericArmDocumentPlugin plugin = findPlugin(docPlugins, docType, code, version) as IGenericArmDocumentPlugin;
            // Never returns null: a type without its own plugin gets a new DefaultDocumentPlugin,
            // aliased to the requested type.
            if (plugin == null)
            {
                // Тип документа без собственного плагина обслуживается общим плагином документа
                plugin = new DefaultDocumentPlugin();
                ((DefaultDocumentPlugin)plugin).setPluginDocTypeToAlias(docType);
                plugin.setEngine(Engine);
            }
            return plugin;
        }

        public IGenericArmDocumentPlugin getDocPlugin(string docType)
        {
            return getDocPlugin(docType, "", "");
        }

        public ICreateDocPlugin getCreateDocPlugin(string docType, string code, string version)
        {
            return findPlugin(createPlugins, docType, code, version) as ICreateDocPlugin;
        }

        public ICreateDocPlugin getCreateDocPlugin(string docType)
        {
            return getCreateDocPlugin(docType, "", "");
        }

        public IImportDocPlugin getImportDocPlugin(string docType, string code, string version)
        {
            return findPlugin(importPlugins, docType, code, version) as IImportDocPlugin;
        }

        public IImportDocPlugin getImportDocPlugin(string docType)
        {
            return getImportDocPlugin(docType, "", "");
        }

        public IEditDocPlugin getEditDocPlugin(string docType, string code, string version)
        {
            return findPlugin(editPlugins, docType, code, version) as IEditDocPlugin;
        }

        public IEditDocPlugin getEditDocPlugin(CourierDocument doc)
        {
            return findPlugin(editPlugins, doc) as IEditDocPlugin;
        }

        public ICheckDocPlugin getCheckDocPlugin(CourierDocument doc)
        {
            return findPlugin(checkPlugins, doc) as ICheckDocPlugin;
        }

        public ICheckDocPlugin getCheckDocPlugin(string docType, string code, string version)
        {
            return findPlugin(checkPlugins, docType, code, version) as ICheckDocPlugin;
        }

        public ISignDocPlugin getSignDocPlugin(CourierDocument doc)
        {
            return findPlugin(signPlugins, doc) as ISignDocPlugin;
        }

        public IExchangeDocPlugin getExchangeDocPlugin(CourierDocument doc)
        {
            return findPlugin(exchangePlugins, doc) as IExchangeDocPlugin;
        }

        public IExchangeDocPlugin getExchangeDocPlugin(string docType, string code, string version)
        {
            return findPlugin(exchangePlugins, docType, code, version) as IExchangeDocPlugin;
        }

        /// <summary>
        /// Форма документа ([CourierDocForm]) для типа/кода/версии
        /// </summary>
        public CourierDocumentBaseForm getDocFormPlugin(string docType, string code, string version)
        {
            Type type = findType(docFormPlugins, docType, code, version);
            // Returns a new uninitialised instance on every call, or null when no form matches;
            // the caller must init it.
            return type == null ? null : (CourierDocumentBaseForm)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Карточка организации ([CourierAbnForm]) для типа абонента
        /// </summary>
        public ICourierAbnBaseForm getAbonentEditFormPlugin(CourierAbonent abn)
        {
            Type type;
            // Exact match on abn.type only, with no fallback; a new instance is created on each
            // call.
            if (abn == null || abn.type == null || !abnFormPlugins.TryGetValue(abn.type, out type))
                return null;
            return (ICourierAbnBaseForm)Activator.CreateInstance(type);
        }

        protected static Type findType(Dictionary<string, Type> map, string docType, string code, string version)
        {
            Type type;
            // For ("T", "5", "3"), tries "T_5_3", then "T_5", then "T".
            if (map.TryGetValue(makeKey(docType, code, version), out type)) return type;
            if (map.TryGetValue(makeKey(docType, code, ""), out type)) return type;
            if (map.TryGetValue(makeKey(docType, "", ""), out type)) return type;
            return null;
        }
        #endregion

        #region lists (for menus, tests and the document list)
        /// <summary>
        /// Ключи зарегистрированных плагинов вида kind: doc, create, edit, check, sign, import, exchange,
        /// form, abnform, action, column, filter, folder
        /// </summary>
        public ICollection<string> getRegisteredKeys(string kind)
        {
            switch (kind)
            {
                // These are the maps' live key collections, not copies. An unknown kind gives a
                // new empty list.
                case "doc": return docPlugins.Keys;
                case "create": return createPlugins.Keys;
                case "edit": return editPlugins.Keys;
                case "check": return checkPlugins.Keys;
                case "sign": return signPlugins.Keys;
                case "import": return importPlugins.Keys;
                case "exchange": return exchangePlugins.Keys;
                case "form": return docFormPlugins.Keys;
                case "abnform": return abnFormPlugins.Keys;
                case "action": return actionPlugins.Keys;
                case "column": return columnFormatterPlugins.Keys;
                case "filter": return folderFilterPlugins.Keys;
                case "folder": return treeFolderPlugins.Keys;
            }
            return new List<string>();
        }
        #endregion

        #region abonent classes
        /// <summary>
        /// Классы учетных записей, которые плагины задают для своих типов абонентов (константа ABN_TYPE)
        /// </summary>
        protected Dictionary<string, Type> abonentClasses = new Dictionary<string, Type>();

        /// <summary>
        /// Учетная запись в классе, заданном плагином для ее типа (или она сама)
        /// </summary>
        public CourierAbonent getTypedAbonent(CourierAbonent abn)
        {
            Type type;
            // The abonent is returned unchanged when it is null, has no type, has no class
            // registered, or already has that class.
            if (abn == null || abn.type == null || !abonentClasses.TryGetValue(abn.type, out type) || type.IsInstanceOfType(abn))
                return abn;
            CourierAbonent typed = (CourierAbonent)Activator.CreateInstance(type);
            // The typed record is reloaded by Id; if getById fails, the original object is
            // returned.
            return ((AGenericDBRecord)typed).getById(abn.Id) ? typed : abn;
        }
        #endregion
    }
}
