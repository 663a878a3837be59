/*
 * Compares a DetectionTypeInfo with a DetectionTypeData by detection type and custom model
 * identifier. Two nulls count as equal; one null alone does not.
 */
using UiPath.ClipboardAI.Models;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Extensions;

internal static class DetectionTypeInfoExtensions
{
    public static bool AreEqual(this DetectionTypeInfo? detectionTypeInfo, DetectionTypeData? detectionTypeData)
    {
        if (detectionTypeInfo is null)
            return detectionTypeData is null;

        if (detectionTypeData is null)
            return false;

        // The identifier properties have different names on each side: CustomDuModelIdentifier is
        // matched against CustomModelIdentifier.
        return detectionTypeInfo.DetectionType == detectionTypeData.DetectionType
            && detectionTypeInfo.CustomDuModelIdentifier == detectionTypeData.CustomModelIdentifier;
    }
}
