/*
 * Defines the robot types a toggle-enabled request can name. It also defines internal helpers that
 * convert between the enum and the exact strings used on the wire. Each member's EnumMember value
 * equals its own name, and the two switch-based helpers map the same nine pairs in opposite
 * directions. For any defined member x,
 * ParseToggleEnabledParametersRobotType(x.ToSerializedValue()) gives x back. Values the helpers do
 * not recognise become null in both directions instead of throwing.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;

        /// <summary>
        /// Defines values for ToggleEnabledParametersRobotType.
        /// </summary>
        public enum ToggleEnabledParametersRobotType
        {
            /// <summary>
            /// The EnumMember values set the strings used when the enum is serialized through a
            /// string-enum converter. They match the strings in the switch statements below, so
            /// both paths produce the same text.
            /// </summary>
            [System.Runtime.Serialization.EnumMember(Value = "NonProduction")]
            NonProduction,
            [System.Runtime.Serialization.EnumMember(Value = "Attended")]
            Attended,
            [System.Runtime.Serialization.EnumMember(Value = "Unattended")]
            Unattended,
            [System.Runtime.Serialization.EnumMember(Value = "Studio")]
            Studio,
            [System.Runtime.Serialization.EnumMember(Value = "Development")]
            Development,
            [System.Runtime.Serialization.EnumMember(Value = "StudioX")]
            StudioX,
            [System.Runtime.Serialization.EnumMember(Value = "Headless")]
            Headless,
            [System.Runtime.Serialization.EnumMember(Value = "StudioPro")]
            StudioPro,
            [System.Runtime.Serialization.EnumMember(Value = "TestAutomation")]
            TestAutomation
        }
        /// <summary>
        /// Declared internal, so these helpers can be called only from inside this assembly.
        /// </summary>
        internal static class ToggleEnabledParametersRobotTypeEnumExtension
        {
            internal static string ToSerializedValue(this ToggleEnabledParametersRobotType? value)
            {
                // A null input returns null at once. Otherwise the value is unwrapped and handed
                // to the non-nullable overload.
                return value == null ? null : ((ToggleEnabledParametersRobotType)value).ToSerializedValue();
            }
        
            internal static string ToSerializedValue(this ToggleEnabledParametersRobotType value)
            {
                switch( value )
                {
                    case ToggleEnabledParametersRobotType.NonProduction:
                        return "NonProduction";
                    case ToggleEnabledParametersRobotType.Attended:
                        return "Attended";
                    case ToggleEnabledParametersRobotType.Unattended:
                        return "Unattended";
                    case ToggleEnabledParametersRobotType.Studio:
                        return "Studio";
                    case ToggleEnabledParametersRobotType.Development:
                        return "Development";
                    case ToggleEnabledParametersRobotType.StudioX:
                        return "StudioX";
                    case ToggleEnabledParametersRobotType.Headless:
                        return "Headless";
                    case ToggleEnabledParametersRobotType.StudioPro:
                        return "StudioPro";
                    case ToggleEnabledParametersRobotType.TestAutomation:
                        return "TestAutomation";
                }
                // A value outside the nine named members, such as one produced by casting an
                // arbitrary integer to this enum, matches no case and yields null.
                return null;
            }
        
            internal static ToggleEnabledParametersRobotType? ParseToggleEnabledParametersRobotType(this string value)
            {
                // Matching is exact and case-sensitive. "Attended" returns Attended, but
                // "attended" or " Attended" match no case.
                switch( value )
                {
                    case "NonProduction":
                        return ToggleEnabledParametersRobotType.NonProduction;
                    case "Attended":
                        return ToggleEnabledParametersRobotType.Attended;
                    case "Unattended":
                        return ToggleEnabledParametersRobotType.Unattended;
                    case "Studio":
                        return ToggleEnabledParametersRobotType.Studio;
                    case "Development":
                        return ToggleEnabledParametersRobotType.Development;
                    case "StudioX":
                        return ToggleEnabledParametersRobotType.StudioX;
                    case "Headless":
                        return ToggleEnabledParametersRobotType.Headless;
                    case "StudioPro":
                        return ToggleEnabledParametersRobotType.StudioPro;
                    case "TestAutomation":
                        return ToggleEnabledParametersRobotType.TestAutomation;
                }
                // Unknown strings, and a null input, reach this line and return null rather than
                // throwing.
                return null;
            }
        }
}
