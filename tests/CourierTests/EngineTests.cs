using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin;
using MelveLin.engine;
using Xunit;

// The program keeps its engine, action list and database adapter in static members, so test
// classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CourierTests
{
    /// <summary>
    /// The engine and its plug-ins manager: plug-ins found in the built plug-in assemblies, the
    /// look-up of a document's plug-in by type, code and version, and how actions are dispatched.
    /// </summary>
    public class EngineTests
    {
        [CourierDocPlugin]
        public class CreateAnyCode : DefaultCreateDocPlugin
        {
            protected override void init() { docType = "ТЕСТ"; }
        }

        [CourierDocPlugin]
        public class CreateCode1 : DefaultCreateDocPlugin
        {
            protected override void init() { docType = "ТЕСТ"; code = "К1"; }
            public override List<string> getPluginAliasTypes() { return new List<string> { "ТЕСТ-ПСЕВДОНИМ" }; }
        }

        [CourierDocPlugin]
        public class CreateCode1V2 : CreateCode1
        {
            protected override void init() { base.init(); version = "2"; }
        }

        [CourierDocPlugin]
        public class SignAny : DefaultSignDocPlugin
        {
            protected override void init() { docType = "ТЕСТ"; }
        }

        [Plugin]
        public class RecordingAction : IActionPlugin
        {
            public static string lastParameter;

            public bool execute(GenericArmEngine engine, string parameter)
            {
                lastParameter = parameter;
                return true;
            }
        }

        class TestPluginsManager : CourierPluginsManager
        {
            public TestPluginsManager()
            {
                loadPlugin(typeof(EngineTests).Assembly);
            }
        }

        class TestEngine : GenericArmEngine
        {
            public TestEngine()
            {
                pluginsManager = new TestPluginsManager();
            }
        }

        /// <summary>
        /// The program folder the build writes (bin/ at the repository root, with Plugins/ and config/).
        /// </summary>
        static string programDir()
        {
            // CodeBase, not Location: the test runner runs shadow copies
            string start = Path.GetDirectoryName(new Uri(typeof(EngineTests).Assembly.CodeBase).LocalPath);
            for (string d = start; d != null; d = Path.GetDirectoryName(d))
            {
                string bin = Path.Combine(d, "bin");
                if (File.Exists(Path.Combine(bin, "Courier.NET.exe")) && Directory.Exists(Path.Combine(bin, "Plugins")))
                    return bin;
            }
            return start;
        }

        [Fact]
        public void PluginAssembliesRegisterDocumentPluginsOfEachKind()
        {
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                // the engine first, as Main does: plug-ins read it while they register
                Courier.NET.Program.createEngine(programDir());
                CourierPluginsManager pm = new CourierPluginsManager();
                pm.loadPlugins();
                // import and exchange plug-ins of 004 are not in the build yet
                foreach (string kind in new[] { "doc", "create", "edit", "check", "sign", "action", "column", "filter" })
                    Assert.True(pm.getRegisteredKeys(kind).Count > 0, "no " + kind + " plug-ins registered");

                string key = pm.getRegisteredKeys("create").First();
                string[] parts = key.Split('_');
                ICreateDocPlugin create = pm.getCreateDocPlugin(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "");
                Assert.NotNull(create);
                Assert.Equal(parts[0], create.getPluginDocType());
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void DocumentPluginIsFoundByVersionThenCodeThenType()
        {
            TestPluginsManager pm = new TestPluginsManager();

            Assert.IsType<CreateCode1V2>(pm.getCreateDocPlugin("ТЕСТ", "К1", "2"));
            Assert.IsType<CreateCode1>(pm.getCreateDocPlugin("ТЕСТ", "К1", "9"));
            Assert.IsType<CreateAnyCode>(pm.getCreateDocPlugin("ТЕСТ", "К2", ""));
            Assert.Null(pm.getCreateDocPlugin("ИНОЙ", "К1", "2"));

            // each kind has its own register
            Assert.IsType<SignAny>(pm.getSignDocPlugin(new CourierDocument { docType = "ТЕСТ", Code = "К1" }));
            Assert.Null(pm.getEditDocPlugin("ТЕСТ", "К1", ""));
            Assert.Null(pm.getCheckDocPlugin("ТЕСТ", "", ""));
        }

        [Fact]
        public void PluginServesItsAliasTypesUnderTheAlias()
        {
            TestPluginsManager pm = new TestPluginsManager();

            ICreateDocPlugin alias = pm.getCreateDocPlugin("ТЕСТ-ПСЕВДОНИМ", "К1", "");
            Assert.IsType<CreateCode1>(alias);
            Assert.Equal("ТЕСТ-ПСЕВДОНИМ", alias.getPluginDocType());
            Assert.Equal("ТЕСТ", pm.getCreateDocPlugin("ТЕСТ", "К1", "").getPluginDocType());
        }

        [Fact]
        public void DocumentTypeWithoutItsOwnPluginGetsTheDefaultOne()
        {
            TestPluginsManager pm = new TestPluginsManager();

            IGenericArmDocumentPlugin plugin = pm.getDocPlugin("БЕЗ-ПЛАГИНА");
            Assert.IsType<DefaultDocumentPlugin>(plugin);
            Assert.Equal("БЕЗ-ПЛАГИНА", plugin.getPluginDocType());
        }

        [Fact]
        public void PerformActionPassesTheRestOfTheLineAsParameterAndRefusesUnknownActions()
        {
            GenericArmEngine engine = new TestEngine();
            GenericArmEngine.ActionList = new GenericArmActions(engine);
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<Actions><Action Name=\"ТЕСТ_ЗАПИСЬ\" Title=\"Тест\" DocOriented=\"False\" Plugin=\"" +
                typeof(RecordingAction).FullName + "\"/></Actions>");
            CourierAction action = new CourierAction(GenericArmEngine.ActionList);
            action.loadFromXML(xml.DocumentElement.FirstChild);
            GenericArmEngine.ActionList.addAction(action);

            RecordingAction.lastParameter = null;
            Assert.True(engine.performAction("ТЕСТ_ЗАПИСЬ  ALL файл 1.xml"));
            Assert.Equal("ALL файл 1.xml", RecordingAction.lastParameter);
            Assert.True(engine.performAction("ТЕСТ_ЗАПИСЬ"));
            Assert.Equal("", RecordingAction.lastParameter);

            Assert.False(engine.performAction("НЕТ_ТАКОГО_ДЕЙСТВИЯ параметр"));
            Assert.False(engine.performAction(""));
        }

        [Fact]
        public void DocumentActionsFollowTheDocumentState()
        {
            DefaultDocumentPlugin plugin = new DefaultDocumentPlugin();
            CourierDocument doc = new CourierDocument { docType = "ТЕСТ", state = "SIGNED" };
            plugin.setDocument(doc);
            Assert.True(plugin.isActionEnabled("UNSIGN"));
            Assert.False(plugin.isActionEnabled("SEND_TO_SERVER"));
            Assert.False(plugin.isActionEnabled("PURGE"));
            Assert.False(plugin.isActionEnabled("REPLY"));

            doc.state = "CRYPTED";
            Assert.True(plugin.isActionEnabled("SEND_TO_SERVER"));

            doc.state = "SENT";
            Assert.False(plugin.isActionEnabled("DELETE"));
            Assert.False(plugin.isActionEnabled("UNSIGN"));

            doc.state = "DELETED";
            Assert.True(plugin.isActionEnabled("PURGE"));

            doc.isIncoming = true;
            doc.state = "PROCESSING_ERROR";
            Assert.False(plugin.isActionEnabled("REPLY"));
            Assert.True(plugin.isActionEnabled("PROCESS_AGAIN"));
            Assert.False(plugin.isActionEnabled("UNSIGN"));
            Assert.False(plugin.isActionEnabled("НЕИЗВЕСТНОЕ"));
        }
    }
}
