using System.Collections.Generic;

namespace UiPath.Platform.AuditService.Data
{
    /// <summary>
    /// How often and how long a failed database call is retried, and which SQL error numbers count as transient
    /// besides the provider's own.
    /// </summary>
    public class DatabaseRetryOptions
    {
        public int MaxRetries { get; set; } = 6;

        public int MaxRetryDelayInSeconds { get; set; } = 30;

        public List<int> ErrorCodes { get; set; } = new List<int>();
    }
}
