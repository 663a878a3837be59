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

    public partial interface IToken
    {
        Task<HttpOperationResponse<AccessToken>> PostWithHttpMessagesAsync(AccessTokenRequest body = default(AccessTokenRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> GetWithHttpMessagesAsync(string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "", Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
