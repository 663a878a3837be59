/*
 * Settable form of the per-call options, filled in by the caller and passed to the adapter's
 * StartServicesRepair.
 */
using System;
using System.Threading;
using UiPath.Studio.WebServiceRepair.Shared.Models.Base;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Shared.Services
{
    public sealed class WebServiceRepairServiceCallArgs : IWebServiceRepairServiceCallArgs
    {
        public CancellationToken CancellationToken { get; set; }

        public Action<WebServiceRepairProgress> OnProgressChanged { get; set; }
    }
}
