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
    /// The FormatModule operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class FormatModule : IServiceOperations<WebApiClient>, IFormatModule
    {
        public FormatModule(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedAddressWithHttpMessagesAsync(string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/FormatModule/GetFormattedAddress")
                .Query("text", text)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<DerivedValueResult>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedDateWithHttpMessagesAsync(string language = default(string), string format = "", string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/FormatModule/GetFormattedDate")
                .Query("language", language)
                .Query("format", format)
                .Query("text", text)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<DerivedValueResult>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedNameWithHttpMessagesAsync(string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/FormatModule/GetFormattedName")
                .Query("text", text)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<DerivedValueResult>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedNumberWithHttpMessagesAsync(string language = default(string), string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/FormatModule/GetFormattedNumber")
                .Query("language", language)
                .Query("text", text)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<DerivedValueResult>>(request, customHeaders, cancellationToken);
        }
    }
}
