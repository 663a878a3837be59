using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// Answers whether a feature flag is on.
    /// </summary>
    /// <remarks>
    /// It is also the framework's feature checker (the authorization helper takes it as one): a
    /// feature is answered as an application feature, for any tenant, and its value as text.
    /// </remarks>
    public interface IUiFeatureChecker : Abp.Application.Features.IFeatureChecker
    {
        /// <summary>
        /// Application-wide value of the flag, whatever the current tenant.
        /// </summary>
        Task<bool> IsApplicationFeatureEnabledAsync(string featureName);

        /// <summary>
        /// Application-wide value of the flag, waited for.
        /// </summary>
        bool IsApplicationFeatureEnabled(string featureName) => IsApplicationFeatureEnabledAsync(featureName).GetAwaiter().GetResult();

        /// <summary>
        /// Value of the flag for the current tenant.
        /// </summary>
        Task<bool> IsEnabledAsync(string featureName);

        /// <summary>
        /// Application-wide numeric value of a feature (e.g. a phase); 0 when it holds no number.
        /// </summary>
        Task<int> GetApplicationFeatureValueAsync(string featureName);

        Task<bool> Abp.Application.Features.IFeatureChecker.IsEnabledAsync(string name) => IsEnabledAsync(name);

        bool Abp.Application.Features.IFeatureChecker.IsEnabled(string name) => IsEnabledAsync(name).GetAwaiter().GetResult();

        Task<bool> Abp.Application.Features.IFeatureChecker.IsEnabledAsync(int tenantId, string name) => IsEnabledAsync(name);

        bool Abp.Application.Features.IFeatureChecker.IsEnabled(int tenantId, string name) => IsEnabledAsync(name).GetAwaiter().GetResult();

        async Task<string> Abp.Application.Features.IFeatureChecker.GetValueAsync(string name) => (await GetApplicationFeatureValueAsync(name)).ToString(System.Globalization.CultureInfo.InvariantCulture);

        string Abp.Application.Features.IFeatureChecker.GetValue(string name) => ((Abp.Application.Features.IFeatureChecker)this).GetValueAsync(name).GetAwaiter().GetResult();

        Task<string> Abp.Application.Features.IFeatureChecker.GetValueAsync(int tenantId, string name) => ((Abp.Application.Features.IFeatureChecker)this).GetValueAsync(name);

        string Abp.Application.Features.IFeatureChecker.GetValue(int tenantId, string name) => ((Abp.Application.Features.IFeatureChecker)this).GetValue(name);
    }
}
