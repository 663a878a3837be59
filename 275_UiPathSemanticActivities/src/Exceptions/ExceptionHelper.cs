/*
 * Builds localized fragments for service-limit and dependency error messages: a label for the kind
 * of detection request and a rounded wait time.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Exceptions
{
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Any detection type other than the three listed falls through to the document
        /// understanding label.
        /// </summary>
        public static string GetRequestType(DetectionType limitType) => limitType switch
        {
            DetectionType.ComputerVision => UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.LimitComputerVision,
            DetectionType.GPT => UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.LimitUnstructured,
            DetectionType.KeyValue => UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.DetectionTypeKeyValue,
            _ => UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.LimitDocumentUnderstanding,
        };

        /// <summary>
        /// Clamps to at least one second, then formats only the largest whole unit reached,
        /// truncating: 5400 seconds (1.5 hours) fills XHours with 1, and 0.2 or a negative value
        /// fills XSeconds with 1.
        /// </summary>
        public static string GetWaitTime(double seconds)
        {
            var time = TimeSpan.FromSeconds(Math.Max(seconds, 1D));
            return time.TotalDays >= 1
                ? string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.XDays, (int)time.TotalDays)
                : time.TotalHours >= 1
                    ? string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.XHours, (int)time.TotalHours)
                    : time.TotalMinutes >= 1
                        ? string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.XMinutes, (int)time.TotalMinutes)
                        : string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.XSeconds, (int)time.TotalSeconds);
        }
    }
}
