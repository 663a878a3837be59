/*
 * Error for a failed upstream detection request; the message names the request type and, when a
 * retry delay is given, the wait before retrying.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Exceptions
{
    internal class FailedDependencyException : SemaException
    {
        /// <summary>
        /// Exactly zero seconds picks the message without a wait; RetryAfter keeps the raw value
        /// while the message shows at least one second.
        /// </summary>
        public FailedDependencyException(DetectionType detectionType, double seconds = 0D)
            : base(seconds == 0D
                ? string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.ExceptionFailedDependency, ExceptionHelper.GetRequestType(detectionType).ToBold())
                : string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.ExceptionFailedDependencyWithRetryAfter, ExceptionHelper.GetRequestType(detectionType).ToBold(), ExceptionHelper.GetWaitTime(seconds)))
        {
            DetectionType = detectionType;
            RetryAfter = seconds;
        }

        public DetectionType DetectionType { get; }

        public double RetryAfter { get; }
    }
}
