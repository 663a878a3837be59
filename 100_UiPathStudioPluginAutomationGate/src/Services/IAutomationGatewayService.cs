/*
 * Gateway contract used by the start command: the singleton is started with a URL and can be
 * stopped or disposed, and it reports its initialization and active satellites.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.Studio.Plugin.AutomationGateway.Services
{
    public interface IAutomationGatewayService : IDisposable
    {
        void Start(string uri);

        void Stop();

        bool IsInitialized { get; }

        IEnumerable<IAutomationSatellite> GetActiveSatellites();
    }
}
