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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IDictionary<string, string>>> GetTranslationsWithHttpMessagesAsync(string lang, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
