/*
 * Converts defect and requirement field types to and from the JSON strings stored on
 * QtestConnectionEntity. Missing values on either side fall back to the "none" constants, so a
 * null object saves as the none value and a blank string reads back as it.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Extensions;

public static class QtestFieldTypeDtoExtensions
{
    public static string ToDefectTypeString(this QtestFieldTypeDto defectType)
    {
        // A null defect type saves the serialized DefectTypeNoneObject, not the JSON null.
        return JsonConvert.SerializeObject(defectType ?? QtestConnectorConstants.DefectTypeNoneObject);
    }

    public static QtestFieldTypeDto ToDefectTypeObject(this string defectTypeStr)
    {
        // Null, empty or whitespace-only text, such as an unset column, returns
        // DefectTypeNoneObject without parsing.
        return string.IsNullOrWhiteSpace(defectTypeStr)
            ? QtestConnectorConstants.DefectTypeNoneObject
            : JsonConvert.DeserializeObject<QtestFieldTypeDto>(defectTypeStr);
    }

    public static string ToRequirementTypesString(this IEnumerable<QtestFieldTypeDto> reqTypes)
    {
        // A null sequence saves as the serialized RequirementTypesNone.
        return JsonConvert.SerializeObject(reqTypes ?? QtestConnectorConstants.RequirementTypesNone);
    }

    public static IEnumerable<QtestFieldTypeDto> ToRequirementTypesObject(this string reqTypesStr)
    {
        // Blank text returns RequirementTypesNone; otherwise the text is parsed as a JSON array of
        // field types.
        return string.IsNullOrWhiteSpace(reqTypesStr)
            ? QtestConnectorConstants.RequirementTypesNone
            : JsonConvert.DeserializeObject<IEnumerable<QtestFieldTypeDto>>(reqTypesStr);
    }
}
