/*
 * Defines a one-member enum and extension methods that turn it into its wire string and back.
 */
namespace UiPath.Web.Client20_10.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Microsoft.Rest;

    /// <summary>
    /// Defines values for OptionalServiceName.
    /// </summary>
    public enum OptionalServiceName
    {
        [EnumMember(Value = "TestAutomationService")]
        TestAutomationService = 0
    }

    internal static class OptionalServiceNameEnumExtension
    {
        internal static string ToSerializedValue(this OptionalServiceName? value)
        {
            // A null value yields null; any other value is unwrapped and passed to the
            // non-nullable overload.
            return value == null ? null : ((OptionalServiceName)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this OptionalServiceName value)
        {
            switch( value )
            {
                case OptionalServiceName.TestAutomationService:
                    return "TestAutomationService";
            }
            // Reached only for an integer cast to the enum that matches no member; for example,
            // (OptionalServiceName)5 gives null.
            return null;
        }

        internal static OptionalServiceName? ParseOptionalServiceName(this string value)
        {
            switch( value )
            {
                case "TestAutomationService":
                    return OptionalServiceName.TestAutomationService;
            }
            // Matching is exact and case-sensitive, so "testautomationservice" or null input
            // returns null.
            return null;
        }
    }
}
