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

    public partial interface ILicensing
    {
        Task<HttpOperationResponse<LicenseResult>> AcquireWithHttpMessagesAsync(ConsumptionLicenseDto dto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<LicenseResult>> ReleaseWithHttpMessagesAsync(ConsumptionLicenseDto dto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
