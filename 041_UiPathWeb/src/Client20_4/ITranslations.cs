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

    public partial interface ITranslations
    {
        Task<HttpOperationResponse<IDictionary<string, string>>> GetTranslationsWithHttpMessagesAsync(string lang, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
