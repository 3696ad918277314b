namespace Courier.NET.engine {
    using System;

    /// <summary>
    /// Marks an organisation card form (ICourierAbnBaseForm) registered by its AbnType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class CourierAbnFormAttribute : Attribute {
    }
}
