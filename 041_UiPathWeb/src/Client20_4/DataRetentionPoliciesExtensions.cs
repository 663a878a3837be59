namespace UiPath.Web.Client20_4
{
    using System;
    using System.Net.Http;
    using UiPath.Web.Client20_4;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for DataRetentionPolicies.
    /// </summary>
    public static class DataRetentionPoliciesExtensions
    {
        /// <summary>
        /// Gets the list of Data Retention Policies.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='expand'>
        /// Expands related entities inline.
        /// </param>
        /// <param name='filter'>
        /// Filters results.
        /// </param>
        /// <param name='select'>
        /// Selects which properties to include in the response.
        /// </param>
        /// <param name='orderby'>
        /// Specifies the order in which items are returned.
        /// </param>
        /// <param name='top'>
        /// Limits the number of results returned.
        /// </param>
        /// <param name='skip'>
        /// Indicates the number of items to be skipped.
        /// </param>
        /// <param name='count'>
        /// Determines whether to return the total count of results.
        /// </param>
        public static UiPath.Web.Client20_4.Models.ODataValueIEnumerableDataRetentionPolicyDto Get(this IDataRetentionPolicies operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?))
        {
            // Blocks the calling thread until the request completes by waiting on the async
            // version. On a thread with a single-threaded synchronization context this wait can
            // only finish because the async path uses ConfigureAwait(false). Errors from the
            // service surface here unwrapped rather than as an AggregateException.
            return operations.GetAsync(expand, filter, select, orderby, top, skip, count).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the list of Data Retention Policies.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='expand'>
        /// Expands related entities inline.
        /// </param>
        /// <param name='filter'>
        /// Filters results.
        /// </param>
        /// <param name='select'>
        /// Selects which properties to include in the response.
        /// </param>
        /// <param name='orderby'>
        /// Specifies the order in which items are returned.
        /// </param>
        /// <param name='top'>
        /// Limits the number of results returned.
        /// </param>
        /// <param name='skip'>
        /// Indicates the number of items to be skipped.
        /// </param>
        /// <param name='count'>
        /// Determines whether to return the total count of results.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.ODataValueIEnumerableDataRetentionPolicyDto> GetAsync(this IDataRetentionPolicies operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passing null for the custom headers sends only the headers the operation builds
            // itself. ConfigureAwait(false) keeps the continuation off the caller's context, which
            // the blocking Get depends on.
            using (var _result = await operations.GetWithHttpMessagesAsync(expand, filter, select, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
            {
                // Only the deserialized body is handed back. The using block disposes the response
                // wrapper, together with its HTTP request and response, before the caller sees the
                // result, so status codes and headers are not available from this method.
                return _result.Body;
            }
        }

        /// <summary>
        /// Creates or edits a Data Retention Policy.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static UiPath.Web.Client20_4.Models.DataRetentionPolicyDto Post(this IDataRetentionPolicies operations, UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto)
        {
            // Blocks on PostAsync, so one call covers both creating and editing a policy. Which
            // one happens depends on the contents of the given policy object.
            return operations.PostAsync(dataRetentionPolicyDto).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Creates or edits a Data Retention Policy.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto> PostAsync(this IDataRetentionPolicies operations, UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The policy object is passed through unchanged. Whatever checks it gets happen in the
            // operation group, not here.
            using (var _result = await operations.PostWithHttpMessagesAsync(dataRetentionPolicyDto, null, cancellationToken).ConfigureAwait(false))
            {
                // The policy returned by the service is given back, not the object that was sent.
                // Callers should read server-filled values from this result.
                return _result.Body;
            }
        }

        /// <summary>
        /// Returns Data Retention Policy choosing a specific Id.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='id'>
        /// The Id of the retention policy to retrieve.
        /// </param>
        /// <param name='expand'>
        /// Expands related entities inline.
        /// </param>
        /// <param name='select'>
        /// Selects which properties to include in the response.
        /// </param>
        public static UiPath.Web.Client20_4.Models.DataRetentionPolicyDto GetById(this IDataRetentionPolicies operations, long id, string expand = default(string), string select = default(string))
        {
            // Blocks on GetByIdAsync. The id is a long and is passed through without any range
            // check, so zero or negative values go to the service as they are.
            return operations.GetByIdAsync(id, expand, select).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns Data Retention Policy choosing a specific Id.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='id'>
        /// The Id of the retention policy to retrieve.
        /// </param>
        /// <param name='expand'>
        /// Expands related entities inline.
        /// </param>
        /// <param name='select'>
        /// Selects which properties to include in the response.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.DataRetentionPolicyDto> GetByIdAsync(this IDataRetentionPolicies operations, long id, string expand = default(string), string select = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only the expand and select options are offered for a single item. Filtering,
            // ordering and paging apply to the list call only.
            using (var _result = await operations.GetByIdWithHttpMessagesAsync(id, expand, select, null, cancellationToken).ConfigureAwait(false))
            {
                // The wrapper is disposed on return, so only the body outlives this call.
                return _result.Body;
            }
        }

        /// <summary>
        /// Shorthand version of the HTTP PUT operation defined in the apidoc.
        /// </summary>
        public static void PutById(this IDataRetentionPolicies operations, long id, UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto)
        {
            // Blocks until the PUT finishes. Nothing is returned, so any result of the update can
            // only appear as an exception.
            operations.PutByIdAsync(id, dataRetentionPolicyDto).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shorthand version of the HTTP PUT operation defined in the apidoc.
        /// </summary>
        public static async System.Threading.Tasks.Task PutByIdAsync(this IDataRetentionPolicies operations, long id, UiPath.Web.Client20_4.Models.DataRetentionPolicyDto dataRetentionPolicyDto, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.PutByIdWithHttpMessagesAsync(id, dataRetentionPolicyDto, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Shorthand version of the HTTP DELETE operation defined in the apidoc.
        /// </summary>
        public static void DeleteById(this IDataRetentionPolicies operations, long id, string ifMatch = default(string))
        {
            // Blocks on DeleteByIdAsync. When ifMatch is left at its default of null, it is passed
            // on as null, and how that is handled is up to the operation group.
            operations.DeleteByIdAsync(id, ifMatch).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shorthand version of the HTTP DELETE operation defined in the apidoc.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteByIdAsync(this IDataRetentionPolicies operations, long id, string ifMatch = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.DeleteByIdWithHttpMessagesAsync(id, ifMatch, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }
    }
}
