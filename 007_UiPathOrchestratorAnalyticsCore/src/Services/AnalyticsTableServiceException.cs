using System;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    /// <summary>
    /// A table provisioning pass that can't go on (unknown tenant or table source type).
    /// </summary>
    public class AnalyticsTableServiceException : Exception
    {
        public AnalyticsTableServiceException(string message)
            : base(message)
        {
        }
    }
}
