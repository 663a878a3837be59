/*
 * Property attribute that treats its constructor text as a resource key and shows the resource
 * entry as display name, or the key when missing.
 */
using System;
using System.ComponentModel;
using UiPath.Form.Activities.Properties;

namespace UiPath.Form.Activities
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName) { }

        public override string DisplayName => UiPath_Form_Activities.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
    }
}
