/*
 * Converts tracker choices to and from JSON strings for storage. A null object is serialized as
 * the constants' none value rather than JSON null, and a blank or whitespace string reads back as
 * that same none value. An unset defect type or requirement type therefore round-trips to a
 * defined default.
 */
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Redmine.Connector.Extensions;

public static class RedmineTrackerDtoExtensions
{
    public static string ToDefectTypeString(this RedmineTrackerDto? defectType)
    {
        return JsonConvert.SerializeObject(defectType ?? RedmineConnectorConstants.DefectTypeNoneObject);
    }

    public static RedmineTrackerDto? ToDefectTypeObject(this string defectTypeStr)
    {
        // Text that is the literal JSON null still deserializes to null here.
        return string.IsNullOrWhiteSpace(defectTypeStr) ? RedmineConnectorConstants.DefectTypeNoneObject : JsonConvert.DeserializeObject<RedmineTrackerDto?>(defectTypeStr);
    }

    public static string ToRequirementTypesString(this IEnumerable<RedmineTrackerDto>? reqTypes)
    {
        return JsonConvert.SerializeObject(reqTypes == null ? RedmineConnectorConstants.RequirementTypesNone : reqTypes);
    }

    public static IEnumerable<RedmineTrackerDto>? ToRequirementTypesObject(this string reqTypesStr)
    {
        return string.IsNullOrWhiteSpace(reqTypesStr) ? RedmineConnectorConstants.RequirementTypesNone : JsonConvert.DeserializeObject<IEnumerable<RedmineTrackerDto>>(reqTypesStr);
    }
}
