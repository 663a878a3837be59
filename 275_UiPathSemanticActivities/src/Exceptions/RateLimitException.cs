/*
 * Rate-limit error whose message names the request type and the wait, rounded by
 * ExceptionHelper.GetWaitTime to its largest whole unit.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Exceptions
{
    internal class RateLimitException : SemaException
    {
        public RateLimitException(DetectionType limitType, double retryAfter)
            : base(string.Format(UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.ExceptionRateLimitExceeded, ExceptionHelper.GetRequestType(limitType).ToBold(), ExceptionHelper.GetWaitTime(retryAfter)))
        {
            LimitType = limitType;
            // Stored unrounded and unclamped, unlike the wait shown in the message.
            RetryAfter = retryAfter;
        }

        public DetectionType LimitType { get; }

        public double RetryAfter { get; }
    }
}
