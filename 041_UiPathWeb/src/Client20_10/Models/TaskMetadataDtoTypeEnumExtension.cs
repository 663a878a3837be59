/*
 * Converts TaskMetadataDtoType values to and from their string names for the four task kinds:
 * form, external, document validation and document classification. A null or unrecognised value
 * becomes null in either direction.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    internal static class TaskMetadataDtoTypeEnumExtension
    {
        internal static string ToSerializedValue(this TaskMetadataDtoType? value)
        {
            // Null returns null; otherwise the value is cast to the non-nullable enum and passed
            // to the overload below.
            return value == null ? null : ((TaskMetadataDtoType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this TaskMetadataDtoType value)
        {
            switch( value )
            {
                case TaskMetadataDtoType.FormTask:
                    return "FormTask";
                case TaskMetadataDtoType.ExternalTask:
                    return "ExternalTask";
                case TaskMetadataDtoType.DocumentValidationTask:
                    return "DocumentValidationTask";
                case TaskMetadataDtoType.DocumentClassificationTask:
                    return "DocumentClassificationTask";
            }
            // Reached when the value matches none of the four cases, for instance an undefined
            // integer cast to the enum.
            return null;
        }

        internal static TaskMetadataDtoType? ParseTaskMetadataDtoType(this string value)
        {
            // Only the exact PascalCase names match, so "formTask" or "Form Task" returns null.
            switch( value )
            {
                case "FormTask":
                    return TaskMetadataDtoType.FormTask;
                case "ExternalTask":
                    return TaskMetadataDtoType.ExternalTask;
                case "DocumentValidationTask":
                    return TaskMetadataDtoType.DocumentValidationTask;
                case "DocumentClassificationTask":
                    return TaskMetadataDtoType.DocumentClassificationTask;
            }
            return null;
        }
    }
}
