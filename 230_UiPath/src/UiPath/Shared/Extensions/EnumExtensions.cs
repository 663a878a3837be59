/*
 * Reads DisplayName and Description attributes placed on enum members, falling back to the
 * member's text or to null. Both go through TryGetAttribute, which finds the value's named field
 * by reflection. GetValues forwards to the generic Enum.GetValues.
 */
using System.ComponentModel;
using System.Reflection;

namespace UiPath.Shared.Extensions;

internal static class EnumExtensions
{
    public static string GetDisplayName(this Enum value)
    {
        if (!value.TryGetAttribute<DisplayNameAttribute>(out var attribute))
        {
            // Without the attribute, the ToString text is returned, which is the member name for a
            // named value.
            return value.ToString();
        }

        return attribute.DisplayName;
    }

    public static string GetDescription(this Enum value)
    {
        if (!value.TryGetAttribute<DescriptionAttribute>(out var attribute))
        {
            return null;
        }

        return attribute.Description;
    }

    public static bool TryGetAttribute<T>(this Enum value, out T attribute) where T : Attribute
    {
        var type = value.GetType();
        // GetName returns null for a value with no member of its own, such as a combined flags
        // value, so such values always take the not-found path.
        var name = Enum.GetName(type, value);
        if (!string.IsNullOrWhiteSpace(name))
        {
            var field = type.GetField(name);
            if (field != default)
            {
                if (Attribute.GetCustomAttribute(field, typeof(T)) is T displayNameAttribute)
                {
                    attribute = displayNameAttribute;
                    return true;
                }
            }
        }

        attribute = default(T);
        return false;
    }

    public static EnumType[] GetValues<EnumType>()
        where EnumType : struct, Enum
    {
        return Enum.GetValues<EnumType>();
    }
}
