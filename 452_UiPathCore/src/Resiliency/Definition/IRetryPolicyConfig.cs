/*
 * Retry policy option: the number of retries that follow the first attempt.
 */
namespace UiPath.Core.Resiliency.Definition
{
    public interface IRetryPolicyConfig
    {
        int RetryCount { get; set; }
    }
}
