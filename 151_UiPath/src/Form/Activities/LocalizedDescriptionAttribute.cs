/*
 * Description attribute that treats its constructor text as a resource key and shows the resource
 * entry, or the key when none exists.
 */
using System.ComponentModel;
using UiPath.Form.Activities.Properties;

namespace UiPath.Form.Activities
{
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName) : base(displayName)
        {
        }

        public override string Description => UiPath_Form_Activities.ResourceManager.GetString(DescriptionValue) ?? base.Description;
    }

}
