using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Courier.NET;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;
using Xunit;

namespace CourierTests
{
    /// <summary>
    /// The program's start as Main does it, without the login and the windows.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The program folder the build writes (bin/ at the repository root, with Plugins/ and config/).
        /// </summary>
        static string programDir()
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            for (string d = dir; d != null; d = Path.GetDirectoryName(d))
            {
                string bin = Path.Combine(d, "bin");
                if (File.Exists(Path.Combine(bin, "Courier.NET.exe")) && Directory.Exists(Path.Combine(bin, "config")))
                    return bin;
            }
            return dir;
        }

        static int count(object manager, string field)
        {
            FieldInfo f = typeof(GenericPluginsManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
            return ((System.Collections.ICollection)f.GetValue(manager)).Count;
        }

        [Fact]
        public void EngineStartsAndRegistersPluginsOfEachKind()
        {
            CourierEngine engine = Program.createEngine(programDir());
            Program.startEngine(engine);

            GenericPluginsManager pm = engine.GenericPluginsManager;
            Assert.NotNull(pm);
            Assert.True(count(pm, "actionPlugins") > 0, "action plug-ins");
            Assert.True(count(pm, "columnFormatterPlugins") > 0, "column plug-ins");
            Assert.True(count(pm, "folderFilterPlugins") > 0, "filter plug-ins");
            Assert.True(count(pm, "docPlugins") > 0, "document plug-ins");
            Assert.NotNull(pm.getActionPlugin("CourierPluginNalogPFR.standard_actions.ExchangeActionPlugin"));
            Assert.Same(GenericArmEngine.ActionList, GenericArmGUI.ActionList);
            Assert.NotNull(GenericArmEngine.ActionList.getAction("MAIL"));
        }

        [Fact]
        public void ActionsXmlLoadsEveryAction()
        {
            string file = Path.Combine(programDir(), "config", "actions.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            MelveLin.GenericArmActions actions = new MelveLin.GenericArmActions(null);
            actions.loadFromXML(file);
            var names = doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Name")).ToList();
            Assert.Equal(names.Count, actions.Actions.Count);
            foreach (string name in names)
                Assert.NotNull(actions.getAction(name));
            Assert.False(actions.getAction("MAIL").isDocOriented());
            Assert.True(actions.getAction("SIGN").isDocOriented());
            Assert.Equal("Действия над документом", actions.getAction("SIGN").Category);
        }

        [Fact]
        public void ActionLinksOfPreviewPagesAreRecognised()
        {
            Assert.Equal("HELP ONLINE help_no5.htm", CourierNETMainForm.getActionFromUrl("file:///x/page.htm#cc_action_HELP%20ONLINE%20help_no5.htm"));
            Assert.Equal("RELOGIN", CourierNETMainForm.getActionFromUrl("about:blank#cc_action_RELOGIN"));
            Assert.Null(CourierNETMainForm.getActionFromUrl("file:///x/page.htm#top"));
        }
    }
}
