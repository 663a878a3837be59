/*
 * Declares an asynchronous contract that receives six content locations for one document plus the
 * operation context.
 */
using System;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.ValidationStation.Contracts
{
    internal interface IContentUrlHandler
    {
        Task SetUrls(Uri originalUrl, Uri textUrl, Uri resultsUrl, Uri domUrl, Uri taxonomyUrl, Uri exceptionReportUrl, OperationContext context);
    }
}
