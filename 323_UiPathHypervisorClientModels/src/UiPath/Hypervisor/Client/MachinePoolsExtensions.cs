namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for MachinePools.
    /// </summary>
    public static class MachinePoolsExtensions
    {
            /// <summary>
            /// Get entities from Machinepools
            /// </summary>
            /// <remarks>
            /// Get entities from MachinePools
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='select'>
            /// Use this parameter to explicitly specify the attributes (and optionally
            /// the attribute name with the "as" keyword), in a comma-separated value
            /// format. Do not leave white spaces after commas. If OData Projection is
            /// specified together with OData Expand, the Projection parameter must
            /// contain only local fields names of the root entity.
            /// </param>
            /// <param name='expand'>
            /// Use this parameter to request the expansion of referenced entities inline
            /// in the response as with "Select", you can explicitly specify the fields
            /// of the expanded entity that should be included in the response as
            /// nested parameters of the corresponding string value:
            /// Expand=RefEntity($select=Id)
            /// </param>
            /// <param name='filter'>
            /// Use this parameter to restrict the result of the resource retrieval
            /// based on conditional queries. OData Filter criteria uses different
            /// conditional operators to determine which entity should be returned in
            /// the result set. All OData conditional operators are case sensitive and can
            /// be used in Entity ids with conditional operators "eq" and "neq" only.
            /// Syntax: $filter={PropertyName} {operator} {Criteria}
            /// Example: Filter=Name Eq 'abc'
            /// </param>
            /// <param name='orderby'>
            /// Use this optional parameter to indicate the order in which the result should
            /// be sorted by. Syntax:
            /// $orderby={PropertyName} {direction}
            /// Example: OrderBy=Name Desc
            /// </param>
            /// <param name='top'>
            /// Use this optional parameter to specify the limit number of records to
            /// be returned.
            /// </param>
            /// <param name='skip'>
            /// Use this optional parameter to specify the number of records to skip
            /// before returning results.
            /// </param>
            /// <param name='count'>
            /// Use this optional parameter to indicate whether the result should contain
            /// the count of records. Must be used together with the Top parameter
            /// (value of the Top parameter may be 0).
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfMachinePool> GetMachinePoolsAsync(this IMachinePools operations, string select = default, string expand = default, string filter = default, string orderby = default, int? top = default, int? skip = default, bool? count = default, CancellationToken cancellationToken = default)
            {
                // Null is passed for the custom headers, so this wrapper never adds extra headers
                // to the request. ConfigureAwait(false) keeps the continuation off any captured
                // synchronization context, which avoids deadlocks when a caller blocks on the
                // returned task. The optional query arguments are passed through as given. Per the
                // parameter notes, count is only meaningful together with top, and top may be 0 to
                // get just the count. Nothing here checks that pairing.
                using (var _result = await operations.GetMachinePoolsWithHttpMessagesAsync(select, expand, filter, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read inside the using block, before the response is disposed.
                    // Disposing releases the underlying HTTP request and response messages, but
                    // Body is the already deserialized model, so it stays usable after the block
                    // ends. Callers that need the status code or headers must call the
                    // WithHttpMessages method directly, because this wrapper drops everything
                    // except the body.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a MachinePool by Key
            /// </summary>
            /// <remarks>
            /// Key: Id
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='select'>
            /// Use this parameter to explicitly specify the attributes (and optionally
            /// the attribute name with the "as" keyword), in a comma-separated value
            /// format. Do not leave white spaces after commas. If OData Projection is
            /// specified together with OData Expand, the Projection parameter must
            /// contain only local fields names of the root entity.
            /// </param>
            /// <param name='expand'>
            /// Use this parameter to request the expansion of referenced entities inline
            /// in the response as with "Select", you can explicitly specify the fields
            /// of the expanded entity that should be included in the response as
            /// nested parameters of the corresponding string value:
            /// Expand=RefEntity($select=Id)
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.MachinePool> GetMachinePoolByKeyAsync(this IMachinePools operations, System.Guid key, string select = default, string expand = default, CancellationToken cancellationToken = default)
            {
                // The key is the pool Id as a Guid. Select and expand are optional. Per the
                // parameter notes, when both are given, select may name only local fields of the
                // root entity.
                using (var _result = await operations.GetMachinePoolByKeyWithHttpMessagesAsync(key, select, expand, null, cancellationToken).ConfigureAwait(false))
                {
                    // The single pool is returned as deserialized before the response is disposed.
                    // Any failure status surfaces from the awaited call above, not here.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Deletes a MachinePool by key
            /// </summary>
            /// <remarks>
            /// Key: Id
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteByKeyAsync(this IMachinePools operations, System.Guid key, CancellationToken cancellationToken = default)
            {
                (await operations.DeleteByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Create a new Machine in a MachinePool.
            /// </summary>
            /// <remarks>
            /// Create a new Machine in a MachinePool. The new machine will get a machine
            /// configuration.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.Machine> CreateMachineByKeyAsync(this IMachinePools operations, System.Guid key, UiPath.Hypervisor.Client.Models.MachinePoolsCreateMachineParameters body = default ,CancellationToken cancellationToken = default)
            {
                // The body defaults to null, and null is forwarded as is. Whether a request
                // without a body is accepted is left to the service. The new machine is created
                // under the pool identified by key.
                using (var _result = await operations.CreateMachineByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // This returns the created machine as described by the response, including the
                    // configuration the service assigns to it.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Edit a Pool.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.MachinePoolCreationOrEditResponse> EditPoolByKeyAsync(this IMachinePools operations, System.Guid key, UiPath.Hypervisor.Client.Models.MachinePoolsEditPoolParameters body = default ,CancellationToken cancellationToken = default)
            {
                // The edit body defaults to null and is forwarded unchanged, so the caller decides
                // which pool settings are sent.
                using (var _result = await operations.EditPoolByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Editing and creating share one response model, so code that handles the
                    // result of CreateNewPoolAsync can also consume this value.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Pool heartbeat check.
            /// </summary>
            /// <remarks>
            /// This method is used for the Pool keep-alive mechanism. The request
            /// contains locally gathered information about Machine, Processes, Services
            /// and Robots.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task HeartbeatByKeyAsync(this IMachinePools operations, System.Guid key, UiPath.Hypervisor.Client.Models.MachinePoolsHeartbeatParameters body = default ,CancellationToken cancellationToken = default)
            {
                (await operations.HeartbeatByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Get machines for a MachinePool
            /// </summary>
            /// <remarks>
            /// Key: Id
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='select'>
            /// Use this parameter to explicitly specify the attributes (and optionally
            /// the attribute name with the "as" keyword), in a comma-separated value
            /// format. Do not leave white spaces after commas. If OData Projection is
            /// specified together with OData Expand, the Projection parameter must
            /// contain only local fields names of the root entity.
            /// </param>
            /// <param name='expand'>
            /// Use this parameter to request the expansion of referenced entities inline
            /// in the response as with "Select", you can explicitly specify the fields
            /// of the expanded entity that should be included in the response as
            /// nested parameters of the corresponding string value:
            /// Expand=RefEntity($select=Id)
            /// </param>
            /// <param name='filter'>
            /// Use this parameter to restrict the result of the resource retrieval
            /// based on conditional queries. OData Filter criteria uses different
            /// conditional operators to determine which entity should be returned in
            /// the result set. All OData conditional operators are case sensitive and can
            /// be used in Entity ids with conditional operators "eq" and "neq" only.
            /// Syntax: $filter={PropertyName} {operator} {Criteria}
            /// Example: Filter=Name Eq 'abc'
            /// </param>
            /// <param name='orderby'>
            /// Use this optional parameter to indicate the order in which the result should
            /// be sorted by. Syntax:
            /// $orderby={PropertyName} {direction}
            /// Example: OrderBy=Name Desc
            /// </param>
            /// <param name='top'>
            /// Use this optional parameter to specify the limit number of records to
            /// be returned.
            /// </param>
            /// <param name='skip'>
            /// Use this optional parameter to specify the number of records to skip
            /// before returning results.
            /// </param>
            /// <param name='count'>
            /// Use this optional parameter to indicate whether the result should contain
            /// the count of records. Must be used together with the Top parameter
            /// (value of the Top parameter may be 0).
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfMachine> GetMachinesByKeyAsync(this IMachinePools operations, System.Guid key, string select = default, string expand = default, string filter = default, string orderby = default, int? top = default, int? skip = default, bool? count = default, CancellationToken cancellationToken = default)
            {
                // The arguments follow the same OData rules as the pool listing: select, expand,
                // filter, orderby, top, skip and count are forwarded unchanged. Count needs top
                // alongside it, and top may be 0. Leaving an argument at its default of null omits
                // it from the call. Reordering these arguments would silently bind values to the
                // wrong query options, because several of them share the string type.
                using (var _result = await operations.GetMachinesByKeyWithHttpMessagesAsync(key, select, expand, filter, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the OData wrapper of the machine list is returned. The response
                    // messages are disposed when the using block exits.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get the Robot and Robot Unit configuration properties for a given
            /// MachinePool
            /// </summary>
            /// <remarks>
            /// This methods returns all the Robot and Robot Unit properties for a given
            /// MachinePool. The result contains the properties configured for the resource
            /// itself, but also the inherited ones.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.PoolRobotUnitProperties> GetRobotUnitByKeyAsync(this IMachinePools operations, System.Guid key, CancellationToken cancellationToken = default)
            {
                // Only the pool key is sent. The result includes the properties set on the pool
                // itself together with the inherited ones, so it is not limited to what was
                // configured directly on the pool.
                using (var _result = await operations.GetRobotUnitByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false))
                {
                    // The merged robot and robot unit properties are returned after being read
                    // from the response, before it is disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Create a new pool.
            /// </summary>
            /// <remarks>
            /// This creates a new Pool and returns the particular pool configuration.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.MachinePoolCreationOrEditResponse> CreateNewPoolAsync(this IMachinePools operations, UiPath.Hypervisor.Client.Models.MachinePoolsCreateNewPoolParameters body = default ,CancellationToken cancellationToken = default)
            {
                // No key is passed because the service assigns the identity of the new pool. The
                // body defaults to null and is forwarded unchanged.
                using (var _result = await operations.CreateNewPoolWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The created pool's configuration is returned in the same model that the edit
                    // call returns.
                    return _result.Body;
                }
            }

    }
}
