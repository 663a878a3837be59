namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Linq;
    
    /// <summary>
    /// Extensions for MaintenanceState.
    /// </summary>
    internal static class MaintenanceStateEnumExtension    {
        /// <summary>
        /// Gets the string value from MaintenanceState enum.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceState string value.
        /// </returns>
        internal static string ToSerializedValue(this MaintenanceState? value)
        {
            // A null input stays null instead of being mapped to a default state, so a missing
            // value is never sent as None.
            return value == null ? null : ((MaintenanceState)value).ToSerializedValue();
        }
    
        /// <summary>
        /// Gets the string value from MaintenanceState enum.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceState string value.
        /// </returns>
        internal static string ToSerializedValue(this MaintenanceState value)
        {
            // Each member maps to its own name spelled exactly as the server expects; renaming a
            // member does not change the wire text.
            switch( value )
            {
                case MaintenanceState.None:
                    return "None";
                case MaintenanceState.Draining:
                    return "Draining";
                case MaintenanceState.Suspended:
                    return "Suspended";
            }
            // A value outside the three named members, such as a cast integer, yields null rather
            // than throwing.
            return null;
        }
    
        /// <summary>
        /// Converts the string to MaintenanceState enum value.
        /// </summary>
        /// <param name='value'>
        /// The value.
        /// </param>
        /// <returns>
        /// The MaintenanceState enum value.
        /// </returns>
        internal static MaintenanceState? ParseMaintenanceState(this string value)
        {
            // Matching is exact and case-sensitive, so "none" or " Draining" returns null.
            switch( value )
            {
                case "None":
                    return MaintenanceState.None;
                case "Draining":
                    return MaintenanceState.Draining;
                case "Suspended":
                    return MaintenanceState.Suspended;
            }
            // Unknown, empty or null text gives null, leaving the caller to decide how to treat an
            // unrecognized state.
            return null;
        }
    }

}
