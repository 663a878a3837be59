namespace UiPath.Web.Client20_4
{
    using System;
    using System.Net.Http;
    using System.Collections.Generic;
    using UiPath.Web.Client20_4;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for DirectoryService.
    /// </summary>
    public static class DirectoryServiceExtensions
    {
        /// <summary>
        /// Gets users and groups for a given search term and domain/provider.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='searchContext'>
        /// The search context.
        /// </param>
        /// <param name='domain'>
        /// The directory to search in.
        /// </param>
        /// <param name='prefix'>
        /// Specifies the prefix for the objects entity URLs.
        /// </param>
        public static IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto> SearchForUsersAndGroups(this IDirectoryService operations, string searchContext, string domain, string prefix)
        {
            // Blocks on the async search. All three arguments are required and are passed on
            // unchanged, with no null or empty checks in this method.
            return operations.SearchForUsersAndGroupsAsync(searchContext, domain, prefix).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets users and groups for a given search term and domain/provider.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='searchContext'>
        /// The search context.
        /// </param>
        /// <param name='domain'>
        /// The directory to search in.
        /// </param>
        /// <param name='prefix'>
        /// Specifies the prefix for the objects entity URLs.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<UiPath.Web.Client20_4.Models.DirectoryObjectDto>> SearchForUsersAndGroupsAsync(this IDirectoryService operations, string searchContext, string domain, string prefix, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Null custom headers and the caller's token are forwarded. ConfigureAwait(false) lets
            // the blocking wrapper above wait without needing the caller's context.
            using (var _result = await operations.SearchForUsersAndGroupsWithHttpMessagesAsync(searchContext, domain, prefix, null, cancellationToken).ConfigureAwait(false))
            {
                // The list is returned after the response wrapper is disposed. Only the list from
                // the response body reaches the caller, not the response details.
                return _result.Body;
            }
        }

        /// <summary>
        /// Returns a list of directory domains.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static IList<UiPath.Web.Client20_4.Models.DomainDto> GetDomains(this IDirectoryService operations)
        {
            // Blocks on GetDomainsAsync. This call takes no filter, so every domain the service
            // returns comes back in a single list.
            return operations.GetDomainsAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns a list of directory domains.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<UiPath.Web.Client20_4.Models.DomainDto>> GetDomainsAsync(this IDirectoryService operations, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The operation group is called with no custom headers, so the only per-call input is
            // the cancellation token.
            using (var _result = await operations.GetDomainsWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// Returns all the directory-based permissions for a user.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='username'>
        /// The user for which to check permissions.
        /// </param>
        /// <param name='domain'>
        /// The domain in which to check permissions.
        /// </param>
        public static IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto> GetDirectoryPermissions(this IDirectoryService operations, string username, string domain = default(string))
        {
            // Blocks on the async call. When domain is left at its default of null, that null is
            // forwarded unchanged.
            return operations.GetDirectoryPermissionsAsync(username, domain).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns all the directory-based permissions for a user.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='username'>
        /// The user for which to check permissions.
        /// </param>
        /// <param name='domain'>
        /// The domain in which to check permissions.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<IList<UiPath.Web.Client20_4.Models.DirectoryPermissionDto>> GetDirectoryPermissionsAsync(this IDirectoryService operations, string username, string domain = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both the username and the optional domain are forwarded as given. Any validation or
            // defaulting of the domain happens outside this method.
            using (var _result = await operations.GetDirectoryPermissionsWithHttpMessagesAsync(username, domain, null, cancellationToken).ConfigureAwait(false))
            {
                // The permission list from the response body is returned, and the HTTP response is
                // disposed when the using block ends.
                return _result.Body;
            }
        }
    }
}
