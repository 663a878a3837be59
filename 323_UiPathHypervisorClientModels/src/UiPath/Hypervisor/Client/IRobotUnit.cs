namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// RobotUnit operations.
    /// </summary>
    public partial interface IRobotUnit
    {
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfRobotUnitPricing>> GetRobotUnitPricingWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfRobotUnitUsage>> GetRobotUnitUsageWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
