/*
 * Per-call options for a repair: a cancellation token and a handler that receives each progress
 * report.
 */
using System;
using System.Threading;
using UiPath.Studio.WebServiceRepair.Shared.Models.Base;

namespace UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces
{
    public interface IWebServiceRepairServiceCallArgs
    {
        CancellationToken CancellationToken { get; }
        Action<WebServiceRepairProgress> OnProgressChanged { get; }
    }
}
