namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Linq;
    
    /// <summary>
    /// Extensions for MaintenanceStateLogState.
    /// </summary>
    internal static class MaintenanceStateLogStateEnumExtension    {
        /// <summary>
        /// Gets the string value from MaintenanceStateLogState enum.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceStateLogState string value.
        /// </returns>
        internal static string ToSerializedValue(this MaintenanceStateLogState? value)
        {
            // Null passes through as null, matching the MaintenanceState conversion, so both enums
            // serialize a missing value the same way.
            return value == null ? null : ((MaintenanceStateLogState)value).ToSerializedValue();
        }
    
        /// <summary>
        /// Gets the string value from MaintenanceStateLogState enum.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceStateLogState string value.
        /// </returns>
        internal static string ToSerializedValue(this MaintenanceStateLogState value)
        {
            // The text forms are identical to those of MaintenanceState, so a value parsed by
            // either enum's parser can be read by the other.
            switch( value )
            {
                case MaintenanceStateLogState.None:
                    return "None";
                case MaintenanceStateLogState.Draining:
                    return "Draining";
                case MaintenanceStateLogState.Suspended:
                    return "Suspended";
            }
            // Any value outside None, Draining and Suspended produces null, not an exception.
            return null;
        }
    
        /// <summary>
        /// Converts the string to MaintenanceStateLogState enum value.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceStateLogState enum value.
        /// </returns>
        internal static MaintenanceStateLogState? ParseMaintenanceStateLogState(this string value)
        {
            // Comparison is ordinal and case-sensitive; differently cased or padded text does not
            // match.
            switch( value )
            {
                case "None":
                    return MaintenanceStateLogState.None;
                case "Draining":
                    return MaintenanceStateLogState.Draining;
                case "Suspended":
                    return MaintenanceStateLogState.Suspended;
            }
            // Unrecognized, empty or null input returns null.
            return null;
        }
    }

}
