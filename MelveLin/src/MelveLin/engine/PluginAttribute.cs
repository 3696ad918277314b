namespace MelveLin.engine {
    using System;

    /// <summary>
    /// Marks an action plug-in (IActionPlugin) or a web-browser plug-in; found by GenericPluginsManager.loadPlugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class PluginAttribute : Attribute {
    }
}
