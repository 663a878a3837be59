using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator
{
    /// <summary>
    /// Generates again the assemblies of the project's web services that are missing; each service
    /// repaired is reported by its namespace.
    /// </summary>
    public interface IWebServiceRepairService
    {
        Task RepairAllServicesAsync(IProject project, IProgress<string> progress, CancellationToken cancellationToken = default);
    }
}
