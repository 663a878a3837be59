/*
 * Defines the None and Kill job stop strategies and converts them to and from strings that equal
 * their member names.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using System;
    /// <summary>
    /// Defines values for JobStopStrategy.
    /// </summary>
    public enum JobStopStrategy
    {
        /// <summary>
        /// Enum member None
        /// </summary>
        None,
        /// <summary>
        /// Enum member Kill
        /// </summary>
        Kill,
    }
    internal static class JobStopStrategyEnumExtension
    {
        /// <summary>
        /// A null strategy serializes to null; a present one goes through the switch below.
        /// </summary>
        internal static string ToSerializedValue(this JobStopStrategy? value)  =>     value == null ? null : ((JobStopStrategy)value).ToSerializedValue();
        internal static string ToSerializedValue(this JobStopStrategy value)
        {
            switch( value )
            {
                // None is a real member with the value 0 and serializes to "None". It is distinct
                // from a null JobStopStrategy?, which serializes to null.
                case JobStopStrategy.None:
                    return "None";
                case JobStopStrategy.Kill: 
                    return "Kill";
            }
            return null;
        }
        internal static JobStopStrategy? ParseJobStopStrategy(this string value)
        {
            switch( value )
            {
                case "None": 
                    return JobStopStrategy.None;
                case "Kill": 
                    return JobStopStrategy.Kill;
                default: 
                    // Unmatched text returns null, because the default of JobStopStrategy? is
                    // null. "None" still parses to JobStopStrategy.None, so an unparsed value is
                    // never mistaken for None.
                    return default;
            }
        }
    }
}
