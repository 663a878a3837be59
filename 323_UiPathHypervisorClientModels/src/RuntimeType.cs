/*
 * Enumerates the runtime license kinds and converts them to and from JSON strings.
 * StringEnumConverter writes each member as its EnumMember name. The extension methods mirror that
 * mapping in both directions. RuntimeInfo.RuntimeType holds this enum without being nullable, so
 * an unset instance reports NonProduction (0).
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for RuntimeType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RuntimeType
    {
        /// <summary>
        /// Being value 0, this is the default for any non-nullable RuntimeType that was never
        /// assigned.
        /// </summary>
        [EnumMember(Value = "NonProduction")]
        NonProduction = 0,
        [EnumMember(Value = "Unattended")]
        Unattended = 1,
        [EnumMember(Value = "Headless")]
        Headless = 2,
        [EnumMember(Value = "TestAutomation")]
        TestAutomation = 3,
        [EnumMember(Value = "AutomationCloud")]
        AutomationCloud = 4,
        [EnumMember(Value = "AutomationCloudTestAutomation")]
        AutomationCloudTestAutomation = 5
    }
    internal static partial class RuntimeTypeEnumExtension
    {
        internal static string ToSerializedValue(this RuntimeType? value)
        {
            // A null runtime type gives null; otherwise the switch overload produces the string.
            return value == null ? null : ((RuntimeType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this RuntimeType value)
        {
            // For example, Headless (2) maps to "Headless", and ParseRuntimeType("Headless")
            // returns Headless again.
            switch( value )
            {
                case RuntimeType.NonProduction:
                    return "NonProduction";
                case RuntimeType.Unattended:
                    return "Unattended";
                case RuntimeType.Headless:
                    return "Headless";
                case RuntimeType.TestAutomation:
                    return "TestAutomation";
                case RuntimeType.AutomationCloud:
                    return "AutomationCloud";
                case RuntimeType.AutomationCloudTestAutomation:
                    return "AutomationCloudTestAutomation";
                    // A value outside 0 to 5, reachable only by casting, returns null.
                    default : return null;
            }
        }

        internal static RuntimeType? ParseRuntimeType(this string value)
        {
            // The whole string must match, so "AutomationCloud" returns AutomationCloud and never
            // AutomationCloudTestAutomation; any casing difference returns null.
            switch( value )
            {
                case "NonProduction":
                    return RuntimeType.NonProduction;
                case "Unattended":
                    return RuntimeType.Unattended;
                case "Headless":
                    return RuntimeType.Headless;
                case "TestAutomation":
                    return RuntimeType.TestAutomation;
                case "AutomationCloud":
                    return RuntimeType.AutomationCloud;
                case "AutomationCloudTestAutomation":
                    return RuntimeType.AutomationCloudTestAutomation;
                default: return default(RuntimeType?);
            }
        }
    }
}
