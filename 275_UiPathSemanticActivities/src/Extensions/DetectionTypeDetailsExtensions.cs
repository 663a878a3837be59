/*
 * Reports whether detection data carries the None detection type.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions;
internal static class DetectionTypeDetailsExtensions
{
    public static bool IsNone(this DetectionTypeData data) => data.DetectionType == DetectionType.None;
}
