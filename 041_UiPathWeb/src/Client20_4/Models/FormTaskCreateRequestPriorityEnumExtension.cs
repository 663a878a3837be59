/*
 * Converts FormTaskCreateRequestPriority, taken from the Client19_10 models through an alias, to
 * the four strings Low, Medium, High and Critical and back, using null for absent or unknown
 * values.
 */
namespace UiPath.Web.Client20_4.Models
{
    using FormTaskCreateRequestPriority = UiPath.Web.Client19_10.Models.FormTaskCreateRequestPriority;
    internal static class FormTaskCreateRequestPriorityEnumExtension
    {
        internal static string ToSerializedValue(this FormTaskCreateRequestPriority? value)
        {
            // Null passes through as null; a present value is unwrapped and handled by the
            // non-nullable overload.
            return value == null ? null : ((FormTaskCreateRequestPriority)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this FormTaskCreateRequestPriority value)
        {
            switch( value )
            {
                case FormTaskCreateRequestPriority.Low:
                    return "Low";
                case FormTaskCreateRequestPriority.Medium:
                    return "Medium";
                case FormTaskCreateRequestPriority.High:
                    return "High";
                case FormTaskCreateRequestPriority.Critical:
                    return "Critical";
            }
            // A numeric value outside the four named members returns null.
            return null;
        }

        internal static FormTaskCreateRequestPriority? ParseFormTaskCreateRequestPriority(this string value)
        {
            switch( value )
            {
                case "Low":
                    return FormTaskCreateRequestPriority.Low;
                case "Medium":
                    return FormTaskCreateRequestPriority.Medium;
                case "High":
                    return FormTaskCreateRequestPriority.High;
                case "Critical":
                    return FormTaskCreateRequestPriority.Critical;
            }
            // Matching is exact and case-sensitive, so "high" or a null string returns null.
            return null;
        }
    }
}
