namespace Courier.NET.engine {
    using System;

    /// <summary>
    /// The same marker as CourierDocPluginAttribute: the plug-ins manager registers a class marked with it as a document plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class CourierPluginAttribute : Attribute {
    }
}
