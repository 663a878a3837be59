/*
 * Defines the five alert severities and extension methods that convert them to and from the exact
 * strings used on the wire. The EnumMember attributes and both switch statements hold the same
 * strings. A member added or renamed must therefore be changed in the attribute and in both
 * switches to keep serialization and parsing in step.
 */
namespace UiPath.Web.Client20_10.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Microsoft.Rest;

    /// <summary>
    /// Defines values for ProcessAlertDtoSeverity.
    /// </summary>
    public enum ProcessAlertDtoSeverity
    {
        /// <summary>
        /// Members take the implicit values 0 to 4 in this order, so reordering them changes the
        /// numeric value of each severity.
        /// </summary>
        [EnumMember(Value = "Info")]
        Info,
        [EnumMember(Value = "Success")]
        Success,
        [EnumMember(Value = "Warn")]
        Warn,
        [EnumMember(Value = "Error")]
        Error,
        [EnumMember(Value = "Fatal")]
        Fatal
    }

    internal static class ProcessAlertDtoSeverityEnumExtension
    {
        internal static string ToSerializedValue(this ProcessAlertDtoSeverity? value)
        {
            return value == null ? null : ((ProcessAlertDtoSeverity)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessAlertDtoSeverity value)
        {
            switch( value )
            {
                case ProcessAlertDtoSeverity.Info:
                    return "Info";
                case ProcessAlertDtoSeverity.Success:
                    return "Success";
                case ProcessAlertDtoSeverity.Warn:
                    return "Warn";
                case ProcessAlertDtoSeverity.Error:
                    return "Error";
                case ProcessAlertDtoSeverity.Fatal:
                    return "Fatal";
            }
            // Reached only when an integer outside 0 to 4 is cast to the enum, which yields null.
            return null;
        }

        internal static ProcessAlertDtoSeverity? ParseProcessAlertDtoSeverity(this string value)
        {
            switch( value )
            {
                case "Info":
                    return ProcessAlertDtoSeverity.Info;
                case "Success":
                    return ProcessAlertDtoSeverity.Success;
                case "Warn":
                    return ProcessAlertDtoSeverity.Warn;
                case "Error":
                    return ProcessAlertDtoSeverity.Error;
                case "Fatal":
                    return ProcessAlertDtoSeverity.Fatal;
            }
            // Matching is case-sensitive, so "warn" or "Warning" returns null.
            return null;
        }
    }
}
