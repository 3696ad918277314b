namespace MelveLin.engine {
    using System;

    /// <summary>
    /// Marks a folder filter plug-in (IFilterPlugin).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class FilterPluginAttribute : Attribute {
    }
}
