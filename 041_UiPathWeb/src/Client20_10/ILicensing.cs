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

    public partial interface ILicensing
    {
        Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.LicenseResultDto>> AcquireWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.LicenseResultDto>> ReleaseWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
