/*
 * Maps each ResourceType value to the lowercase or camelCase type name used for resource
 * properties.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Resources;

public static class ResourceTypeExtensions
{
    /// <summary>
    /// For example, DateTimeType gives "dateTime". Any value not listed here throws
    /// NotImplementedException, so a newly added ResourceType needs its own arm.
    /// </summary>
    public static string GetStandardType(this ResourceType resourceType) => resourceType switch
    {
        ResourceType.StringType => "string",
        ResourceType.IntType => "int",
        ResourceType.LongType => "long",
        ResourceType.FloatType => "float",
        ResourceType.DoubleType => "double",
        ResourceType.BooleanType => "boolean",
        ResourceType.ObjectType => "object",
        ResourceType.EnumType => "enum",
        ResourceType.ArrayType => "array",
        ResourceType.DateTimeType => "dateTime",
        _ => throw new NotImplementedException()
    };
}
