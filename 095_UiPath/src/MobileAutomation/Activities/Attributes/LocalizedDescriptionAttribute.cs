using System;
using System.ComponentModel;
using UiPath.MobileAutomation.Properties;

namespace UiPath.MobileAutomation.Activities.Attributes
{
    /// <summary>
    /// A description read from the package's resources by key; an unknown key shows as itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string description) : base(description)
        {
        }

        public override string Description => UiPath_MobileAutomation.ResourceManager.GetString(DescriptionValue) ?? DescriptionValue;
    }
}
