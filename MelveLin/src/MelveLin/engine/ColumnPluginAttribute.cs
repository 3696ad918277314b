namespace MelveLin.engine {
    using System;

    /// <summary>
    /// Marks a document-list column plug-in (IColumnPlugin).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class ColumnPluginAttribute : Attribute {
    }
}
