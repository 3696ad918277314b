namespace Courier.NET.engine {
    using System;

    /// <summary>
    /// Marks a document edit form (CourierDocumentBaseForm) registered by its DocType, DocCode and DocVersion.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class CourierDocFormAttribute : Attribute {
    }
}
