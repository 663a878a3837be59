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

    public partial interface IBlobFileAccess
    {
        Task<HttpOperationResponse<System.IO.Stream>> GetWithHttpMessagesAsync(string t = default(string), string r = default(string), string s = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> PutWithHttpMessagesAsync(string t = default(string), string r = default(string), string s = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
