using System;

namespace UiPath.Studio.App.Desktop.Annotations
{
    /// <summary>
    /// Marks a type or member that is used only through reflection or a container, so that code
    /// analysis does not report it as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
