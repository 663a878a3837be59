/*
 * IContentUrlHandler that ignores all URLs and the context and returns an already completed task,
 * so awaiting it does no loading.
 */
using System;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.ValidationStation.Contracts;

namespace UiPath.TorvaVio.ValidationStation.Storage.Http
{
    internal class NoopContentUrlHandler : IContentUrlHandler
    {
        public Task SetUrls(Uri originalUrl, Uri textUrl, Uri resultsUrl, Uri domUrl, Uri taxonomyUrl, Uri exceptionReportUrl, OperationContext context)
        {
            return Task.FromResult(0);
        }
    }
}
