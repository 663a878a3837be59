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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto>>> SearchForUsersAndGroupsWithHttpMessagesAsync(string searchContext, string domain, string prefix, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DomainDto>>> GetDomainsWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto>>> GetDirectoryPermissionsWithHttpMessagesAsync(string username, string domain = default(string), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
