using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// RobotProperties operations.
    /// </summary>
    public partial interface IRobotProperties
    {
        Task<HttpOperationResponse> CreateRobotPropertiesWithHttpMessagesAsync(RobotClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteRobotPropertiesWithHttpMessagesAsync(RobotPropertiesBulkDeleteCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
