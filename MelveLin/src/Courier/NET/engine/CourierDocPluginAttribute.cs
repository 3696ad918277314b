namespace Courier.NET.engine {
    using System;

    /// <summary>
    /// Marks a document plug-in (type, create, edit, check, sign, import or exchange plug-in of one document type).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class CourierDocPluginAttribute : Attribute {
    }
}
