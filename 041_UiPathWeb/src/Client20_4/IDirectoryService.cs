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

    public partial interface IDirectoryService
    {
        Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto>>> SearchForUsersAndGroupsWithHttpMessagesAsync(string searchContext, string domain, string prefix, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DomainDto>>> GetDomainsWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto>>> GetDirectoryPermissionsWithHttpMessagesAsync(string username, string domain = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
