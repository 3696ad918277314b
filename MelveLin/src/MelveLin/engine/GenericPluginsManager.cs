/*
 * Finds CourierPlugin*.dll assemblies in the Plugins folder under the current working directory
 * and loads them. It sorts each assembly's concrete types by attribute into per-kind type
 * registries and hands every other type to an overridable hook. Later calls create plugin
 * instances from those registries by name, or by document type, code and version. Engine and Gui
 * should be assigned before loadPlugins runs, because browser plugins receive the engine at load
 * time and load errors are reported through the GUI.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelveLin.GUI;
using System.Windows.Forms;
using System.Reflection;
using MelveLin.util;
using System.IO;

namespace MelveLin.engine
{
    public abstract class GenericPluginsManager
    {
        protected Dictionary<string, Type> docPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> actionPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> columnFormatterPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> folderFilterPlugins = new Dictionary<string, Type>();
        protected Dictionary<string, Type> treeFolderPlugins = new Dictionary<string, Type>();
        /// <summary>
        /// Filter plugins are cached by name, so every caller asking for the same filter shares one
        /// instance.
        /// </summary>
        protected Dictionary<string, MelveLin.engine.IFilterPlugin> filterPluginCache = new Dictionary<string, IFilterPlugin>();
        
		// список браузерных плагинов, действующих на все документы
        public List<IWebBrowserPlugin> webBrowserPlugins = new List<IWebBrowserPlugin>();
        
        private GenericArmEngine engine;        
        private GenericArmGUI gui;

        /// <summary>
        /// Static, so it is shared by every manager. It is true while loadPlugins runs and is reset
        /// on each of its exits that the method handles itself.
        /// </summary>
        public static bool pluginsLoadingInProgress = false;

        #region properties

        public GenericArmEngine Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        public GenericArmGUI Gui
        {
            get { return gui; }
            set { gui = value; }
        }
        #endregion

        public virtual  void loadPlugins()
        {
            pluginsLoadingInProgress = true;
            
            // A relative path, so it is resolved against the process's current working directory,
            // not the executable's folder.
            if (!Directory.Exists("Plugins"))
            {
                pluginsLoadingInProgress = false;
                return;
            }
            String fileNameSpec = "CourierPlugin*.dll";
            // Returned paths keep the "Plugins\" prefix, for example "Plugins\CourierPluginX.dll",
            // which is why the current directory is prepended below.
            string[] allfiles = Directory.GetFiles("Plugins" + System.IO.Path.DirectorySeparatorChar, fileNameSpec);
            // One try block covers all assemblies: an exception from LoadFrom or from GetTypes
            // inside loadPlugin stops processing of the remaining assemblies. Failures of single
            // types are caught separately inside loadPlugin.
            try
            {
                List<Assembly> myAssemblies = new List<Assembly>();
                // All assemblies are loaded first and only then scanned, so types are registered
                // only after every matching file has loaded.
                for (int i = 0; i < allfiles.Length; i++)
                {
                    string dll = allfiles[i].ToString();
                    myAssemblies.Add(Assembly.LoadFrom(System.IO.Directory.GetCurrentDirectory() + System.IO.Path.DirectorySeparatorChar + dll));
                    RennefenLogger.info("Нашли плагин " + dll);
                }
                foreach (Assembly assembly in myAssemblies)
                {
                    RennefenLogger.info("Подгружаем плагин " + assembly.FullName);
                    if (assembly != null)
                    {
                        loadPlugin(assembly);
                    }
                }
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка загрузки плагинов (обычно эта ошибка фатальна, а причины связаны с неверным содержимым папки Plugins, технические подробности указаны в логе)", ex);
                // GetTypes throws this when some types cannot be loaded; its LoaderExceptions
                // carry the real causes, so each one is logged.
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException exloader = ex as ReflectionTypeLoadException;
                    foreach (Exception e in exloader.LoaderExceptions)
                    {
                        RennefenLogger.warn("Ошибка загрузчика: " + e.Message + " в " + e.Source);
                    }
                }
            }
            pluginsLoadingInProgress = false;			
        }

        protected  void loadPlugin(string dll)
        {
            // Unlike loadPlugins, this overload uses Assembly.LoadFile on the given path relative
            // to the current directory.
            Assembly assembly = Assembly.LoadFile(System.IO.Directory.GetCurrentDirectory() + System.IO.Path.DirectorySeparatorChar + dll);
            if (assembly == null)
                return;
            loadPlugin(assembly);
        }

        protected void loadPlugin(Assembly assembly)
        {
            // GetTypes is outside the per-type try, so an assembly whose types cannot be loaded
            // makes this method throw to its caller.
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                try
                {
                    // Interfaces also report IsAbstract, so both abstract classes and interfaces
                    // are skipped here.
                    if (type.IsAbstract)
                    {
                        continue;
                    }
                    else if (type.IsDefined(typeof(PluginAttribute), true))
                    {
                        // Определяем специальные плагины вэб-браузера
                        if (type.GetInterface("IWebBrowserPlugin") != null)
                        {
                            IWebBrowserPlugin actionInstance = (IWebBrowserPlugin)Activator.CreateInstance(type);
                            actionInstance.Engine = engine;
                            webBrowserPlugins.Add(actionInstance);
							
                        }
                        else
                            actionPlugins.Add(type.ToString(), type);						
                    }
                    else if (type.IsDefined(typeof(ColumnPluginAttribute), true))
                    {
                        columnFormatterPlugins.Add(type.ToString(), type);						
                    }
                    else if (type.IsDefined(typeof(FilterPluginAttribute), true))
                    {
                        folderFilterPlugins.Add(type.ToString(), type);						
                    }
                    else if (type.IsDefined(typeof(TreeFolderPluginAttribute), true))
                    {
                        treeFolderPlugins.Add(type.ToString(), type);
                    }
                    else
                    {
                        // Types without any known attribute go to the virtual hook, which does
                        // nothing here, so a subclass decides what else to register.
                        loadPlugin(type);                        
                    }
                }
                catch (Exception ex)
                {
                    gui.showErrorMessage("Ошибка загрузки плагина (будет пропущен) " + type.ToString(), ex);
                }
            }      
        }

		#region document plugins
		
        public IGenericArmDocumentPlugin getDocPlugin( IGenericArmDocument doc)
        {
            // The abstract overload's result is used without a null check, so it must return a
            // plugin for every document it is given.
            IGenericArmDocumentPlugin plugin = getDocPlugin( doc.docType, doc.Code, doc.version );
			plugin.setDocument(doc);
            return plugin;
        }
        
        protected abstract IGenericArmDocumentPlugin getDocPlugin(string docType, string code, string version);
		
        /// <summary>
        /// Tries the most specific key first and then falls back. For docType "INV", code "01" and
        /// version "2" it looks up "INV_01_2", then "INV_01", then "INV". Empty parts are left out
        /// of a key, so with an empty code the first key is "INV_2". It returns a new instance, or
        /// null if no key matches.
        /// </summary>
        protected Courier.NET.engine.IGenericDocPlugin getGenericDocPlugin(Dictionary<string, Type> pluginsMap, string docType, string code, string version)
        {
            string key = docType;
            if ( !String.IsNullOrEmpty(code) )
                key +=  "_" + code;
            if (!String.IsNullOrEmpty(version))
                key += "_" + version;
            Type type;
            if (pluginsMap.TryGetValue(key, out type) && type != null)
            {
                return (Courier.NET.engine.IGenericDocPlugin)Activator.CreateInstance(type);
            }
            key = docType;
            if (!String.IsNullOrEmpty(code))
                key += "_" + code;
            if (pluginsMap.TryGetValue(key, out type) && type != null)
            {
                return (Courier.NET.engine.IGenericDocPlugin)Activator.CreateInstance(type);
            }  
            key = docType;
            if (pluginsMap.TryGetValue(key, out type) && type != null)
            {
                return (Courier.NET.engine.IGenericDocPlugin)Activator.CreateInstance(type);
            }
            return null;
        }
         
        protected virtual void addDocPlugin(Type type)
        {
            // A temporary instance is created only to read its doc type, code and version. The key
            // is built in the same docType_code_version format that getGenericDocPlugin searches
            // for.
            Courier.NET.engine.IGenericDocPlugin plugin = (Courier.NET.engine.IGenericDocPlugin)Activator.CreateInstance(type);
            string key = plugin.getPluginDocType();
            if ( !String.IsNullOrEmpty(plugin.getPluginCode()) )
                key +=  "_" + plugin.getPluginCode();
            if (!String.IsNullOrEmpty(plugin.getPluginVersion()))
                key += "_" + plugin.getPluginVersion();
            // Alias types reuse the plugin's own code and version, so an alias "ACT" with code
            // "01" is registered as "ACT_01".
            addDocPlugin(type, plugin, key);
            // регистрация плагина для доп. типов
            List<string> typeNames = plugin.getPluginAliasTypes();
            if (typeNames == null) return;
            foreach (string typeName in typeNames)
            {
                key = typeName;
                if ( !String.IsNullOrEmpty(plugin.getPluginCode()) )
                    key +=  "_" + plugin.getPluginCode();
                if (!String.IsNullOrEmpty(plugin.getPluginVersion()))
                    key += "_" + plugin.getPluginVersion();
                addDocPlugin(type, plugin, key);
            }
        }
		
        protected abstract void addDocPlugin(Type type, Courier.NET.engine.IGenericDocPlugin plugin, string dt);		
		
        protected virtual void loadPlugin(Type type)
        {
        }
		
		#endregion
		
        #region Управление плагинами
        /// <summary>
        /// Returns a new instance on each call. An unknown name (KeyNotFoundException) or a failed
        /// cast is swallowed, and the method returns null without reporting it.
        /// </summary>
        public IColumnPlugin getColumnFormatterPlugin(String plugin)
        {
            try
            {
                Type type = columnFormatterPlugins[plugin];
                IColumnPlugin impl = (IColumnPlugin)Activator.CreateInstance(type);
                return impl;
            }
            catch (Exception)
            {                
            }
            return null;
        }

        public IFilterPlugin getFolderFilterPlugin(String plugin)
        {
            IFilterPlugin filter = null;
            try
            {
                // A cache hit skips creation, so the engine is assigned only once, when the filter
                // is first built.
                if (filterPluginCache.ContainsKey(plugin)) return filter = filterPluginCache[plugin];
                Type type = folderFilterPlugins[plugin];
                filter = (IFilterPlugin)Activator.CreateInstance(type);
                filter.engine = this.engine;
                // Only successful creations are cached; a name that failed is tried again on the
                // next call.
                filterPluginCache.Add(plugin, filter);
                return filter;
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка загрузки плагина фильтра " + plugin + ": " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Unlike filters, tree folder plugins are not cached, so each call builds a fresh instance
        /// with the current engine.
        /// </summary>
        public ITreeFolderPlugin getTreeFolderPlugin(String plugin)
        {
            ITreeFolderPlugin folder = null;
            try
            {
                Type type = treeFolderPlugins[plugin];
                folder = (ITreeFolderPlugin)Activator.CreateInstance(type);
                folder.engine = this.engine;
                return folder;
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка загрузки плагина папки " + plugin + ": " + ex.Message);
            }
            return null;
        }

        public IActionPlugin getActionPlugin(string pluginClassName)
        {
            // Null or empty names return null before any lookup.
            if (pluginClassName == null || pluginClassName == "") return null;
            try
            {
                Type type = null;
                if (actionPlugins.ContainsKey(pluginClassName))
                {
                    type = actionPlugins[pluginClassName];
                }
                else
                {
                    // Names not registered from the Plugins folder are resolved through
                    // Type.GetType. A name that is not assembly-qualified is searched for only in
                    // the calling assembly and mscorlib. If nothing is found, CreateInstance
                    // throws on the null type, and the catch turns that into a logged null.
                    type = System.Type.GetType(pluginClassName);
                }
                return (IActionPlugin)Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка получения плагина " + pluginClassName + ": ", ex);
                return null;
            }
        }

        /// <summary>
        /// Does the same lookup as getActionPlugin but returns the untyped object. It has no
        /// empty-name check, so a null name fails inside ContainsKey and ends in the catch, which
        /// also returns null.
        /// </summary>
        public object getPluginByClassName(string pluginClassName)
        {
            try
            {
                Type type = null;
                if (actionPlugins.ContainsKey(pluginClassName))
                {
                    type = actionPlugins[pluginClassName];
                }
                else
                {
                    type = System.Type.GetType(pluginClassName);
                }
                return Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка получения плагина: " + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
