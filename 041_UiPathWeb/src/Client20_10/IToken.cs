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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<AccessToken>> PostWithHttpMessagesAsync(AccessTokenRequest body = default(AccessTokenRequest), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> GetWithHttpMessagesAsync(string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "", System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
