/*
 * Marker attribute for classes: one per class, inherited by subclasses.
 */
namespace MelveLin.engine {
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public sealed class TreeFolderPluginAttribute : Attribute {
    }
}
