using System;
using System.ComponentModel;

namespace UiPath.CV
{
    /// <summary>
    /// A display name read from the part's resources by key; the key itself where no entry has it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
        }

        public override string DisplayName => Resources.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
    }
}
