using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserLoginAttempt operations: the sign-in attempts of a user.
    /// </summary>
    public partial interface IUserLoginAttempt
    {
        Task<HttpOperationResponse<UserLoginAttemptDtoPagedResultDto>> GetLoginAttemptsWithHttpMessagesAsync(System.Guid userId, string userSid = default, int? top = default, int? skip = default, string sortBy = default, SortOrderDto? sortOrder = default, System.DateTime? since = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
