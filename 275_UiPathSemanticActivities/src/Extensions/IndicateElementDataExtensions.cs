/*
 * Display helpers and a reuse rule for indicated element data.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class IndicateElementDataExtensions
    {
        /// <summary>
        /// Prefers Title, then FilePath, Url and Application, and falls back to an empty string,
        /// also for null data.
        /// </summary>
        public static string GetDisplayName(this IndicateElementData indicateElementData) => indicateElementData?.Title ?? indicateElementData?.FilePath ?? indicateElementData?.Url ?? indicateElementData?.Application ?? string.Empty;

        /// <summary>
        /// Unlike GetDisplayName, this expects non-null data and may return null.
        /// </summary>
        public static string GetDisplayPath(this IndicateElementData indicateElementData) => indicateElementData.FilePath ?? indicateElementData.Url;

        /// <summary>
        /// Reuse is allowed only when the inferred type is Excel.
        /// </summary>
        public static bool CanReuseDestination(this IndicateElementData indicateElementData) => indicateElementData.InferredDetectionType is DetectionType.Excel;
    }
}
