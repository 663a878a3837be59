namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The LicensesRuntime operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class LicensesRuntime : IServiceOperations<WebApiClient>, ILicensesRuntime
    {
        public LicensesRuntime(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueIEnumerableLicenseRuntimeDto>> GetLicensesRuntimeByRobottypeWithHttpMessagesAsync(string robotType, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (robotType == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "robotType");
            }
            var request = new WebApiRequest(HttpMethod.Get, "odata/LicensesRuntime/GetLicensesRuntimeByRobottype")
                .Query("robotType", robotType)
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count);
            return Client.SendAsync<ODataValueIEnumerableLicenseRuntimeDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> ToggleEnabledByKeyWithHttpMessagesAsync(string key, ToggleMachineLicenseParameters toggleMachineLicenseParameters, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (key == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "key");
            }
            if (toggleMachineLicenseParameters == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "toggleMachineLicenseParameters");
            }
            var request = new WebApiRequest(HttpMethod.Post, "odata/LicensesRuntime/ToggleEnabledByKey")
                .Query("key", key)
                .WithBody(toggleMachineLicenseParameters);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
