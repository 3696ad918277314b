using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin;
using MelveLin.DB;
using MelveLin.GUI;
using Xunit;

// The engine, its plug-ins manager and the database adapter are process-wide (CourierEngine.Instance,
// AGenericDBRecord.Adapter): test classes that start the engine must not run side by side.

namespace CourierTests
{
    /// <summary>
    /// The program's start as Main does it (engine, settings, plug-ins, actions), without the login
    /// windows, and the data files the main window reads.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The program folder the build writes (bin/ at the repository root, with Plugins/ and config/).
        /// </summary>
        internal static string programDir()
        {
            string[] starts = { AppDomain.CurrentDomain.BaseDirectory, new Uri(typeof(StartTests).Assembly.CodeBase).LocalPath, Directory.GetCurrentDirectory() };
            foreach (string start in starts)
                for (string d = Path.GetFullPath(start); d != null; d = Path.GetDirectoryName(d))
                {
                    string bin = Path.Combine(d, "bin");
                    if (File.Exists(Path.Combine(bin, "Courier.NET.exe")) && Directory.Exists(Path.Combine(bin, "config")))
                        return bin;
                }
            throw new DirectoryNotFoundException("bin/ with Courier.NET.exe and config/");
        }

        [Fact]
        public void EngineStartsAndRegistersPluginsOfEachKind()
        {
            CourierEngine engine = Program.createEngine(programDir());
            Program.startEngine(engine);

            CourierPluginsManager pm = engine.PluginsManager;
            Assert.NotNull(pm);
            // the kinds that the plug-ins in the build have (sign, import, exchange and organisation-card
            // plug-ins of 004 are not in the build yet)
            string[] kinds = { "action", "column", "filter", "doc", "create", "edit", "check", "form" };
            string counts = String.Join(", ", kinds.Select(k => k + "=" + pm.getRegisteredKeys(k).Count));
            foreach (string kind in kinds)
                Assert.True(pm.getRegisteredKeys(kind).Count > 0, kind + " plug-ins (" + counts + ")");
            // plug-ins of both plug-in assemblies and of the program itself
            Assert.Contains(pm.getRegisteredKeys("action"), k => k.StartsWith("CourierPluginNalogPFR."));
            Assert.Contains(pm.getRegisteredKeys("action"), k => k.StartsWith("CourierPluginSverka."));
            Assert.Contains(pm.getRegisteredKeys("column"), k => k.StartsWith("MelveLin."));
            Assert.Contains(pm.getRegisteredKeys("filter"), k => k.StartsWith("Courier.NET."));
            Assert.NotNull(engine.GenericPluginsManager.getActionPlugin("CourierPluginMaintaince.SystemInfoPlugin"));
            Assert.NotNull(GenericArmGUI.ActionList.getAction("SYSINFO"));
            Assert.Equal("127.0.0.1:8090", new Uri(engine.getSetting("PFRParams", "SOEDHTTPPortalURL", "")).Authority);
        }

        /// <summary>
        /// Every action plug-in the manager registers has an action in config/actions.xml, and every
        /// such action is reachable from the main menu, the toolbar or the context menu.
        /// </summary>
        [Fact]
        public void EveryRegisteredActionPluginHasAMenuEntry()
        {
            CourierEngine engine = Program.createEngine(programDir());
            Program.startEngine(engine);
            string config = Path.Combine(programDir(), "config");
            XmlDocument actions = new XmlDocument();
            actions.Load(Path.Combine(config, "actions.xml"));
            var byPlugin = actions.DocumentElement.ChildNodes.OfType<XmlElement>().ToLookup(e => e.GetAttribute("Plugin"), e => e.GetAttribute("Name"));
            var menuTags = new[] { "mainmenu.xml", "toolbar.xml", "contextmenu.xml" }
                .SelectMany(f => { XmlDocument d = new XmlDocument(); d.Load(Path.Combine(config, f)); return d.SelectNodes("//*[@Action]").OfType<XmlElement>(); })
                .Select(e => e.GetAttribute("Action").Split(' ')[0]).ToList();
            // утилиты config/utils.xml становятся пунктами RUN_UTIL кнопки "Утилиты"
            XmlDocument utils = new XmlDocument();
            utils.Load(Path.Combine(config, "utils.xml"));
            if (utils.SelectNodes("/Utils/Util").Count > 0 && menuTags.Contains("UTILS"))
                menuTags.Add("RUN_UTIL");
            var missing = engine.PluginsManager.getRegisteredKeys("action")
                .Where(p => engine.PluginsManager.getPluginByClassName(p) is MelveLin.engine.IActionPlugin && !byPlugin[p].Any(name => menuTags.Contains(name))).ToList();
            Assert.True(missing.Count == 0, "no menu entry: " + String.Join(", ", missing));
            // and an action of config/actions.xml names a plug-in that is built
            var unbuilt = byPlugin.Select(g => g.Key).Where(p => p != "" && engine.PluginsManager.getPluginByClassName(p) == null).ToList();
            Assert.True(unbuilt.Count == 0, "no plug-in: " + String.Join(", ", unbuilt));
        }

        [Fact]
        public void ActionsXmlLoadsEveryAction()
        {
            string file = Path.Combine(programDir(), "config", "actions.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            GenericArmActions actions = new GenericArmActions(null);
            actions.loadFromXML(file);
            var names = doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Name")).ToList();
            Assert.Equal(names.Count, actions.Actions.Count);
            foreach (string name in names)
                Assert.NotNull(actions.getAction(name));
            Assert.True(actions.getAction("SIGN").isDocOriented());
            Assert.Equal("Действия над документом", actions.getAction("SIGN").Category);
            Assert.False(actions.getAction("MAIL").isDocOriented());
        }

        [Fact]
        public void ActionLinksOfPreviewPagesAreRecognised()
        {
            Assert.Equal("HELP ONLINE help_no5.htm", CourierNETMainForm.getActionFromUrl("file:///x/page.htm#cc_action_HELP%20ONLINE%20help_no5.htm"));
            Assert.Equal("RELOGIN", CourierNETMainForm.getActionFromUrl("about:blank#cc_action_RELOGIN"));
            Assert.Null(CourierNETMainForm.getActionFromUrl("file:///x/page.htm#top"));
        }

        /// <summary>
        /// The warning line under the folders tree shows "{текст|#cc_action_X}" as the link "текст" to its action
        /// </summary>
        [Fact]
        public void WarningMarkupShowsLinksToActions()
        {
            CourierEngine engine = Program.createEngine(programDir());
            Program.startEngine(engine);
            using (CourierNETMainForm main = new CourierNETMainForm(engine, engine.getGUI()))
            {
                engine.getGUI().setMainForm(main);
                engine.getGUI().setFolderWarnings("Есть документы, ожидающие подписи. (Необходимо {сменить учетную запись|#cc_action_RELOGIN}).");
                Assert.Equal("Есть документы, ожидающие подписи. (Необходимо сменить учетную запись).", main.WarningsLabel.Text);
                System.Windows.Forms.LinkLabel.Link link = Assert.Single(main.WarningsLabel.Links.Cast<System.Windows.Forms.LinkLabel.Link>());
                Assert.Equal("сменить учетную запись", main.WarningsLabel.Text.Substring(link.Start, link.Length));
                Assert.Equal("RELOGIN", CourierNETMainForm.getActionFromUrl(link.LinkData as string));
            }
        }

        /// <summary>
        /// Every folder query and hot-count query of config/folders.xml runs on a new database made
        /// as the login makes it, also with the current-organisation condition the tree adds.
        /// </summary>
        [Fact]
        public void FolderQueriesRunOnANewDatabase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "courier_start_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
                Assert.True(CourierDBConnFactory.ensureSchema(adapter));
                XmlDocument xml = new XmlDocument();
                xml.Load(Path.Combine(programDir(), "config", "folders.xml"));
                GenericArmFolders folders = new GenericArmFolders();
                folders.load(xml);
                Assert.NotNull(folders.getFolder("SIGNING"));
                int queries = 0;
                // a deleted document (the state in which PURGE is offered) is listed by a folder of the tree
                var listing = new System.Collections.Generic.List<string>();
                using (DbConnection conn = adapter.getDBConnection())
                {
                    conn.Open();
                    using (DbCommand ins = adapter.createCommand(conn, "INSERT INTO DOCS (DOC_FILENAME, DOC_STATE, DOC_SENDER_ABN_ID, DOC_RECIPIENT_ABN_ID) VALUES ('удален.txt', 'DELETED', 1, 2)"))
                        ins.ExecuteNonQuery();
                    foreach (GenericArmFolder f in folders.Items)
                    {
                        foreach (string q in new[] { f.getResolvedQuery(), f.sqlQueryHotCount })
                        {
                            if (String.IsNullOrEmpty(q)) continue;
                            using (DbCommand cmd = adapter.createCommand(conn, q + " AND (DOC_SENDER_ABN_ID=1 OR DOC_RECIPIENT_ABN_ID=1)"))
                                if (cmd.ExecuteScalar() != null && q == f.getResolvedQuery()) listing.Add(f.name);
                            queries++;
                        }
                    }
                }
                Assert.True(queries > 10);
                Assert.Equal(new[] { "DELETED" }, listing);
                Assert.NotNull(xml.SelectSingleNode("/FoldersTree/Node//Node[@Tag='DELETED']"));
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
