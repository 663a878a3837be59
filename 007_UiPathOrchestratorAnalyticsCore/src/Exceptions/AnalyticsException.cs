using System;
using UiPath.Orchestrator.Analytics.Core.Enums;

namespace UiPath.Orchestrator.Analytics.Core.Exceptions
{
    /// <summary>
    /// A refused reporting-server sign-in, with its reason.
    /// </summary>
    public class AnalyticsException : Exception
    {
        public AnalyticsException(ErrorCode errorCode)
            : base($"Analytics error: {errorCode}.")
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }
    }
}
