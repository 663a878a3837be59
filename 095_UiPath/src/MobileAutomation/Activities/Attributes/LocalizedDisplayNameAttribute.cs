using System;
using System.ComponentModel;
using UiPath.MobileAutomation.Properties;

namespace UiPath.MobileAutomation.Activities.Attributes
{
    /// <summary>
    /// A display name read from the package's resources by key; an unknown key shows as itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
        }

        public override string DisplayName => UiPath_MobileAutomation.ResourceManager.GetString(DisplayNameValue) ?? DisplayNameValue;
    }
}
