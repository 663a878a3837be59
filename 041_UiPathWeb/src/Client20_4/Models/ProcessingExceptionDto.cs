/*
 * Models a processing exception record, mapped to PascalCase JSON keys: a reason, details, a type,
 * an associated image file path and a creation time. It also converts the type enum to and from
 * its wire strings, handling ApplicationException and BusinessException. The class has no Validate
 * method, so every field is optional and a null in any of them is accepted.
 */
using System;

namespace UiPath.Web.Client20_4.Models
{
    public class ProcessingExceptionDto
    {
        public ProcessingExceptionDto()
        {
        }

        /// <summary>
        /// Every argument is optional. For example, new ProcessingExceptionDto(reason: "x") gives
        /// an object whose other four properties are null.
        /// </summary>
        public ProcessingExceptionDto(string reason = default(string), string details = default(string), ProcessingExceptionDtoType? type = default(ProcessingExceptionDtoType?), string associatedImageFilePath = default(string), DateTime? creationTime = default(DateTime?))
        {
            Reason = reason;
            Details = details;
            Type = type;
            AssociatedImageFilePath = associatedImageFilePath;
            CreationTime = creationTime;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "Reason")]
        public string Reason { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "Details")]
        public string Details { get; set; }

        /// <summary>
        /// Nullable, so a missing or null Type key deserializes to null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Type")]
        public ProcessingExceptionDtoType? Type { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "AssociatedImageFilePath")]
        public string AssociatedImageFilePath { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "CreationTime")]
        public System.DateTime? CreationTime { get; set; }
    }
    internal static class ProcessingExceptionDtoTypeEnumExtension
    {
        internal static string ToSerializedValue(this ProcessingExceptionDtoType? value)
        {
            // Null passes straight through as null; any other value goes to the switch below.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessingExceptionDtoType value)
        {
            switch (value)
            {
                case ProcessingExceptionDtoType.ApplicationException:
                    return "ApplicationException";
                case ProcessingExceptionDtoType.BusinessException:
                    return "BusinessException";
            }
            // Reached only by a value outside the two handled members, which becomes null.
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match. "businessexception" and null both return null.
        /// </summary>
        internal static ProcessingExceptionDtoType? ParseProcessingExceptionDtoType(this string value)
        {
            switch (value)
            {
                case "ApplicationException":
                    return ProcessingExceptionDtoType.ApplicationException;
                case "BusinessException":
                    return ProcessingExceptionDtoType.BusinessException;
            }
            return null;
        }
    }
}
