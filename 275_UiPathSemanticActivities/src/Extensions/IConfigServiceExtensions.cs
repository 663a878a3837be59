/*
 * Reads the debug-detections flag from a fresh configuration Get on each call, with no null
 * checks.
 */
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class IConfigServiceExtensions
    {
        public static bool IsDebugDetectionsEnabled(this IConfigService configService) => configService.Get().Settings.EnableDebugDetections;
    }
}
