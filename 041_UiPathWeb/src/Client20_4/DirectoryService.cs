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
    /// The DirectoryService operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class DirectoryService : IServiceOperations<WebApiClient>, IDirectoryService
    {
        public DirectoryService(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto>>> SearchForUsersAndGroupsWithHttpMessagesAsync(string searchContext, string domain, string prefix, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (searchContext == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "searchContext");
            }
            if (domain == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "domain");
            }
            if (prefix == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "prefix");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/DirectoryService/SearchForUsersAndGroups")
                .Query("searchContext", searchContext)
                .Query("domain", domain)
                .Query("prefix", prefix);
            return Client.SendAsync<IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DomainDto>>> GetDomainsWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/DirectoryService/GetDomains");
            return Client.SendAsync<IList<UiPath.Web.Client20_4.Models.DomainDto>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto>>> GetDirectoryPermissionsWithHttpMessagesAsync(string username, string domain = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (username == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "username");
            }
            var request = new WebApiRequest(HttpMethod.Get, "api/DirectoryService/GetDirectoryPermissions")
                .Query("username", username)
                .Query("domain", domain);
            return Client.SendAsync<IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto>>(request, customHeaders, cancellationToken);
        }
    }
}
