namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    
    /// <summary>
    /// Defines values for ErrorLogSourceEnum.
    /// </summary>
    internal static class ErrorLogSourceEnumExtension
    {
        /// <summary>
        /// Converts the value to its serialized value.
        /// </summary>
        /// <param name="value">
        /// The value to convert to its serialized value.
        /// </param>
        internal static string ToSerializedValue(this ErrorLogSource? value)
        {
            // Null maps to null so the nullable overload never has to unwrap a missing source.
            return value == null ? null : ((ErrorLogSource)value).ToSerializedValue();
        }
        /// <summary>
        /// Converts the value to its serialized value.
        /// </summary>
        /// <param name="value">
        /// The value to convert to its serialized value.
        /// </param>
        internal static string ToSerializedValue(this ErrorLogSource value)
        {
            // The returned strings are the wire values and must stay in step with the cases in
            // ParseErrorLogSource.
            switch( value )
            {
                case ErrorLogSource.Robot:
                    return "Robot";
                case ErrorLogSource.FailedJob:
                    return "FailedJob";
                case ErrorLogSource.FailedQueueItem:
                    return "FailedQueueItem";
            }
            // An undefined numeric value of ErrorLogSource returns null rather than a string.
            return null;
        }
        
        /// <summary>
        /// Parses a serialized value to a ErrorLogSource instance.
        /// </summary>
        /// <param name="value">
        /// The value to parse.
        /// </param>
        internal static ErrorLogSource? ParseErrorLogSource(this string value)
        {
            // Comparison is ordinal and case-sensitive; any unknown, null or empty string yields
            // null, so callers must handle a null result.
            switch( value )
            {
                case "Robot":
                    return ErrorLogSource.Robot;
                case "FailedJob":
                    return ErrorLogSource.FailedJob;
                case "FailedQueueItem":
                    return ErrorLogSource.FailedQueueItem;
            }
            return null;
        }
    }
}
