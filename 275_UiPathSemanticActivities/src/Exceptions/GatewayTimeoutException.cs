/*
 * Timeout error for a detection request; it reuses the failed-dependency message without a wait
 * time and keeps the detection type for callers.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Exceptions
{
    internal class GatewayTimeoutException : SemaException
    {
        public GatewayTimeoutException(DetectionType detectionType)
            : base(string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.ExceptionFailedDependency, ExceptionHelper.GetRequestType(detectionType).ToBold()))
        {
            this.DetectionType = detectionType;
        }

        public DetectionType DetectionType { get; }
    }
}
