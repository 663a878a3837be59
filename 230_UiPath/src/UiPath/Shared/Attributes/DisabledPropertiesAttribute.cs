/*
 * Attaches one property-name string to a class, stored as given and read back through
 * IsDisabledPropertyName.
 */
namespace UiPath.Shared.Attributes;

[AttributeUsage(AttributeTargets.Class)]
internal class DisabledPropertiesAttribute : Attribute
{
    public DisabledPropertiesAttribute(string isDisabledPropertyName)
    {
        IsDisabledPropertyName = isDisabledPropertyName;
    }

    public string IsDisabledPropertyName { get; }
}
