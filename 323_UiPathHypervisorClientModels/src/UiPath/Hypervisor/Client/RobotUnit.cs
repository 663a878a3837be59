namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The RobotUnit operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class RobotUnit : IServiceOperations<HypervisorClient>, IRobotUnit
    {
        public RobotUnit(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfRobotUnitPricing>> GetRobotUnitPricingWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, "odata/RobotUnit/GetRobotUnitPricing").ODataQuery(select, expand, filter, orderby, top, skip, count);
            return Client.SendAsync<ODataValueOfIEnumerableOfRobotUnitPricing>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfRobotUnitUsage>> GetRobotUnitUsageWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, "odata/RobotUnit/GetRobotUnitUsage").ODataQuery(select, expand, filter, orderby, top, skip, count);
            return Client.SendAsync<ODataValueOfIEnumerableOfRobotUnitUsage>(request, customHeaders, cancellationToken);
        }
    }
}
