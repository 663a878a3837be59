/*
 * Wraps an enum value together with a display text, taken from its DisplayAttribute through the
 * ResourceManager of the attribute's resource type.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Resources;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public class EnumMember
    {
         public EnumMember(object value)
        {
            Value = value;
            Description = GetDescription();
        }

        public object Value { get; set; }

        public string Description { get; set; }

        private string GetDescription()
        {
            // Finds the enum field named by the value. Combined flags such as "A, B" or undefined
            // numbers have no such field, so their description is empty.
            var fieldInfo = Value.GetType().GetField(Value.ToString());

            if (fieldInfo != null)
            {
                var attributes = fieldInfo.GetCustomAttributes(false);
                var displayAttribute = attributes.OfType<DisplayAttribute>().FirstOrDefault();

                if (displayAttribute != null)
                {
                    var resources = displayAttribute.ResourceType;

                    if (resources != null && !string.IsNullOrEmpty(displayAttribute.Name))
                    {
                        // The attribute's Name is used as a resource key, not as literal text; a
                        // missing key gives null.
                        return new ResourceManager(resources).GetString(displayAttribute.Name);
                    }
                }

                // Without a usable attribute, the field name itself becomes the description.
                return Value.ToString();
            }

            return string.Empty;
        }
    }
}
