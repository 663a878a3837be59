/*
 * Repairs a project's web services asynchronously, either all of them or only the named ones,
 * through the given file system, and reports progress as strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    public interface IWebServiceRepairService
    {
        Task RepairAllServicesAsync(IProject project, IWebServiceFileSystem accessManager, IProgress<string> progress);

        Task RepairServicesAsync(IProject project,
                                 IEnumerable<string> serviceNames,
                                 IWebServiceFileSystem accessManager,
                                 IProgress<string> progress);
    }
}
