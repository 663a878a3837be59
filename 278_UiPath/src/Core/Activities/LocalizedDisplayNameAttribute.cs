using System;
using System.ComponentModel;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities
{
    /// <summary>A display name read from the system activities' texts by its resource name.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceName) : base(resourceName)
        {
        }

        public override string DisplayName => UiPath_System_Activities.ResourceManager.GetString(DisplayNameValue) ?? DisplayNameValue;
    }
}
