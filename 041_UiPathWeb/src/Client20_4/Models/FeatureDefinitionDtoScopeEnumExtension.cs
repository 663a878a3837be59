/*
 * Converts FeatureDefinitionDtoScope values to strings equal to their member names and back, with
 * null standing for an absent or unrecognised value in both directions.
 */
namespace UiPath.Web.Client20_4.Models
{
    internal static class FeatureDefinitionDtoScopeEnumExtension
    {
        internal static string ToSerializedValue(this FeatureDefinitionDtoScope? value)
        {
            // Null stays null; otherwise the value is unwrapped and handed to the non-nullable
            // overload below.
            return value == null ? null : ((FeatureDefinitionDtoScope)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this FeatureDefinitionDtoScope value)
        {
            switch( value )
            {
                case FeatureDefinitionDtoScope.Edition:
                    return "Edition";
                case FeatureDefinitionDtoScope.Tenant:
                    return "Tenant";
                case FeatureDefinitionDtoScope.All:
                    return "All";
            }
            // Reached for any value outside the three named members, such as
            // (FeatureDefinitionDtoScope)99, which serializes as null.
            return null;
        }

        internal static FeatureDefinitionDtoScope? ParseFeatureDefinitionDtoScope(this string value)
        {
            switch( value )
            {
                case "Edition":
                    return FeatureDefinitionDtoScope.Edition;
                case "Tenant":
                    return FeatureDefinitionDtoScope.Tenant;
                case "All":
                    return FeatureDefinitionDtoScope.All;
            }
            // Matching is exact and case-sensitive: "tenant" or a null string falls through here
            // and yields null.
            return null;
        }
    }
}
