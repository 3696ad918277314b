using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

namespace CourierTests
{
    /// <summary>
    /// The program's start as Main does it, without the login and the windows. The program's
    /// types are reached by name, so this file compiles while parts of the start are still out
    /// of the build (those tests then fail with the missing type's name).
    /// </summary>
    public class StartTests
    {
        static Assembly program = Assembly.Load("Courier.NET");

        static Type type(string name)
        {
            Type t = program.GetType(name);
            Assert.True(t != null, name + " is not in the build");
            return t;
        }

        static object call(Type t, object target, string method, params object[] args)
        {
            MethodInfo m = t.GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
            return m.Invoke(target, args);
        }

        static object prop(object target, string name)
        {
            return target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(target);
        }

        /// <summary>
        /// The program folder the build writes (bin/ at the repository root, with Plugins/ and config/).
        /// </summary>
        static string programDir()
        {
            for (string d = Path.GetDirectoryName(program.Location); d != null; d = Path.GetDirectoryName(d))
            {
                string bin = Path.Combine(d, "bin");
                if (File.Exists(Path.Combine(bin, "Courier.NET.exe")) && Directory.Exists(Path.Combine(bin, "config")))
                    return bin;
            }
            return Path.GetDirectoryName(program.Location);
        }

        static int count(object manager, string field)
        {
            FieldInfo f = type("MelveLin.engine.GenericPluginsManager").GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
            return ((ICollection)f.GetValue(manager)).Count;
        }

        [Fact]
        public void EngineStartsAndRegistersPluginsOfEachKind()
        {
            Type p = type("Courier.NET.Program");
            object engine = call(p, null, "createEngine", programDir());
            call(p, null, "startEngine", engine);

            object pm = prop(engine, "GenericPluginsManager");
            Assert.NotNull(pm);
            Assert.True(count(pm, "actionPlugins") > 0, "action plug-ins");
            Assert.True(count(pm, "columnFormatterPlugins") > 0, "column plug-ins");
            Assert.True(count(pm, "folderFilterPlugins") > 0, "filter plug-ins");
            Assert.True(count(pm, "docPlugins") > 0, "document plug-ins");
            Assert.NotNull(call(pm.GetType(), pm, "getActionPlugin", "CourierPluginNalogPFR.standard_actions.ExchangeActionPlugin"));
            object actions = type("MelveLin.engine.GenericArmEngine").GetProperty("ActionList").GetValue(null);
            Assert.NotNull(call(actions.GetType(), actions, "getAction", "MAIL"));
        }

        [Fact]
        public void ActionsXmlLoadsEveryAction()
        {
            string file = Path.Combine(programDir(), "config", "actions.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            Type t = type("MelveLin.GenericArmActions");
            object actions = Activator.CreateInstance(t, new object[] { null });
            call(t, actions, "loadFromXML", file);
            var names = doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Name")).ToList();
            Assert.Equal(names.Count, ((ICollection)prop(actions, "Actions")).Count);
            foreach (string name in names)
                Assert.NotNull(call(t, actions, "getAction", name));
            object sign = call(t, actions, "getAction", "SIGN");
            Assert.True((bool)call(sign.GetType(), sign, "isDocOriented"));
            Assert.Equal("Действия над документом", prop(sign, "Category"));
            object mail = call(t, actions, "getAction", "MAIL");
            Assert.False((bool)call(mail.GetType(), mail, "isDocOriented"));
        }

        [Fact]
        public void ActionLinksOfPreviewPagesAreRecognised()
        {
            Type f = type("Courier.NET.CourierNETMainForm");
            Assert.Equal("HELP ONLINE help_no5.htm", call(f, null, "getActionFromUrl", "file:///x/page.htm#cc_action_HELP%20ONLINE%20help_no5.htm"));
            Assert.Equal("RELOGIN", call(f, null, "getActionFromUrl", "about:blank#cc_action_RELOGIN"));
            Assert.Null(call(f, null, "getActionFromUrl", "file:///x/page.htm#top"));
        }
    }
}
