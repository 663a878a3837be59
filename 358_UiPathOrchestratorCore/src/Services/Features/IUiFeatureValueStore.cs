using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Services.Features
{
    /// <summary>
    /// Store of the features' values per tenant.
    /// </summary>
    public interface IUiFeatureValueStore
    {
        /// <summary>
        /// The ids of the tenants whose value of the named feature is the given one.
        /// </summary>
        Task<IList<int>> GetTenantIdsByFeatureValueAsync(string featureName, string value);

        /// <summary>
        /// Sets the tenant's value of the feature.
        /// </summary>
        Task SetTenantFeatureValueAsync(int tenantId, string featureName, string value);
    }
}
