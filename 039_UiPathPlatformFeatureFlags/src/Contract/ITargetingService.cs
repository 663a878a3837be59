/*
 * Declares asynchronous on/off checks of a named feature for an account, either scoped by service
 * scope, service type and an optional scale-unit switch, or by the account alone, each with a
 * default.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.FeatureFlags
{
    public interface ITargetingService
    {
        Task<bool> IsEnabledAsync(
            string featureName,
            string accountId,
            string serviceScopeId,
            string serviceType,
            bool defaultValue,
            bool targetScaleUnit = false,
            CancellationToken cancellationToken = default);

        Task<bool> IsEnabledAsync(
            string featureName,
            string accountId,
            bool defaultValue,
            CancellationToken cancellationToken = default);
    }
}
