using System.Collections.Generic;

namespace UiPath.IdentityServer.Application.Settings
{
    /// <summary>
    /// How often and how long a failed SQL Server call is retried, and which SQL error numbers count
    /// as transient besides the provider's own. The defaults are the provider's own limits.
    /// </summary>
    public class DatabaseRetryOptions
    {
        public int MaxRetries { get; set; } = 6;

        public int MaxRetryDelayInSeconds { get; set; } = 30;

        public List<int> ErrorCodes { get; set; } = new List<int>();
    }
}
