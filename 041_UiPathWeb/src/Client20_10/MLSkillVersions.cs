namespace UiPath.Web.Client20_10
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
    /// The MLSkillVersions operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class MLSkillVersions : IServiceOperations<WebApiClient>, IMLSkillVersions
    {
        public MLSkillVersions(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<Models.ODataValueOfIEnumerableOfMLSkillVersionDto>> GetMLSkillVersionsByMlskillidWithHttpMessagesAsync(string mlSkillId, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (mlSkillId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "mlSkillId");
            }
            var request = new WebApiRequest(HttpMethod.Get, "odata/MLSkillVersions/GetMLSkillVersionsByMlskillid")
                .Query("mlSkillId", mlSkillId)
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count);
            return Client.SendAsync<Models.ODataValueOfIEnumerableOfMLSkillVersionDto>(request, customHeaders, cancellationToken);
        }
    }
}
