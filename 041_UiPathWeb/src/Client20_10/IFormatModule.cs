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

    public partial interface IFormatModule
    {
        Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedAddressWithHttpMessagesAsync(string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedDateWithHttpMessagesAsync(string language = default(string), string format = "", string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedNameWithHttpMessagesAsync(string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<DerivedValueResult>>> GetFormattedNumberWithHttpMessagesAsync(string language = default(string), string text = "", long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
