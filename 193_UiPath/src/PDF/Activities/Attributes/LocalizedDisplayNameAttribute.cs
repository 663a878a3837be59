using System;
using System.ComponentModel;
using System.Resources;

namespace UiPath.PDF.Activities.Attributes
{
    /// <summary>
    /// A display name given by its key in the activities' resources; the key itself when the resources lack it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        internal static readonly ResourceManager Resources =
            new ResourceManager("UiPath.PDF.Activities.Properties.UiPath.PDF.Activities", typeof(LocalizedDisplayNameAttribute).Assembly);

        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
        }

        public override string DisplayName => Resources.GetString(DisplayNameValue) ?? base.DisplayName;
    }
}
