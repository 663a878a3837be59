namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    
    /// <summary>
    /// Defines values for ErrorLogLevelEnum.
    /// </summary>
    internal static class ErrorLogLevelEnumExtension
    {
        /// <summary>
        /// Converts the value to its serialized value.
        /// </summary>
        /// <param name="value">
        /// The value to convert to its serialized value.
        /// </param>
        internal static string ToSerializedValue(this ErrorLogLevel? value)
        {
            // A null input gives null rather than throwing, so an absent level serializes as a
            // missing value instead of a default member.
            return value == null ? null : ((ErrorLogLevel)value).ToSerializedValue();
        }
        /// <summary>
        /// Converts the value to its serialized value.
        /// </summary>
        /// <param name="value">
        /// The value to convert to its serialized value.
        /// </param>
        internal static string ToSerializedValue(this ErrorLogLevel value)
        {
            // Each member maps to text identical to its name; these strings are the wire format,
            // so renaming an enum member must not change them.
            switch( value )
            {
                case ErrorLogLevel.Trace:
                    return "Trace";
                case ErrorLogLevel.Debug:
                    return "Debug";
                case ErrorLogLevel.Info:
                    return "Info";
                case ErrorLogLevel.Warn:
                    return "Warn";
                case ErrorLogLevel.Error:
                    return "Error";
                case ErrorLogLevel.Fatal:
                    return "Fatal";
            }
            // An integer cast to ErrorLogLevel that matches no member falls through to null
            // instead of throwing.
            return null;
        }
        
        /// <summary>
        /// Parses a serialized value to a ErrorLogLevel instance.
        /// </summary>
        /// <param name="value">
        /// The value to parse.
        /// </param>
        internal static ErrorLogLevel? ParseErrorLogLevel(this string value)
        {
            // Matching is exact and case-sensitive: "trace" or "TRACE" yields null, as do null and
            // empty input.
            switch( value )
            {
                case "Trace":
                    return ErrorLogLevel.Trace;
                case "Debug":
                    return ErrorLogLevel.Debug;
                case "Info":
                    return ErrorLogLevel.Info;
                case "Warn":
                    return ErrorLogLevel.Warn;
                case "Error":
                    return ErrorLogLevel.Error;
                case "Fatal":
                    return ErrorLogLevel.Fatal;
            }
            return null;
        }
    }
}
