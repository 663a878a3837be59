/*
 * Contract for starting the Solman pipe host and reporting, with change notification, whether
 * integration is active.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    public interface ISolmanIPCService : INotifyPropertyChanged, IDisposable
    {
        bool SolmanIntegrationIsActive { get; }

        Task<bool> StartHost();
    }
}
