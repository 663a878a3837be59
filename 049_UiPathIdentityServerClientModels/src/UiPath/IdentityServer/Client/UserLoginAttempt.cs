using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;
using static System.Uri;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserLoginAttempt operations: the sign-in attempts of a user.
    /// </summary>
    public partial class UserLoginAttempt : IServiceOperations<IdentityServerApi>, IUserLoginAttempt
    {
        public UserLoginAttempt(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<UserLoginAttemptDtoPagedResultDto>> GetLoginAttemptsWithHttpMessagesAsync(System.Guid userId, string userSid = default, int? top = default, int? skip = default, string sortBy = default, SortOrderDto? sortOrder = default, System.DateTime? since = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<UserLoginAttemptDtoPagedResultDto>(HttpMethod.Get, $"api/UserLoginAttempt/{userId}" + Query(("userSid", userSid), ("top", top?.ToString()), ("skip", skip?.ToString()), ("sortBy", sortBy), ("sortOrder", sortOrder.ToSerializedValue()), ("since", since?.ToString("o"))), null, customHeaders, cancellationToken);

        /// <summary>
        /// The query string of the parameters that have a value (none gives an empty string).
        /// </summary>
        private static string Query(params (string Name, string Value)[] parameters)
        {
            var set = new List<string>();
            foreach (var (name, value) in parameters)
            {
                if (value != null)
                    set.Add(name + "=" + EscapeDataString(value));
            }

            return set.Count == 0 ? string.Empty : "?" + string.Join("&", set);
        }
    }
}
