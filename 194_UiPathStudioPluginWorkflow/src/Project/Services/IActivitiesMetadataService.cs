/*
 * Declares a service that is initialized with an activities context and a cancellation token, and
 * then hands out activity assembly metadata. It exposes the full set of assembly information,
 * factory types keyed by string, workflow-design API registrations, and lookups by assembly.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public interface IActivitiesMetadataService
    {
        void Initialize(ActivitiesContext context, System.Threading.CancellationToken token);

        IEnumerable<ActivitiesAssemblyInformation> GetAllMetadata();

        ConcurrentDictionary<string,  System.Type> GetActivitiesFactoriesFromMetadata();
        IReadOnlyCollection<IRegisterWorkflowDesignApi> GetApiRegistrationsFromMetadata();

        /// <summary>
        /// Both Try methods follow the Try pattern: the out value is promised non-null only when
        /// the call returns true.
        /// </summary>
        bool TryGetResourceAssembly(IAssemblyInfo activitiesAssembly, [NotNullWhen(true)]out IAssemblyInfo resourceAssembly);

        bool TryGetMetadataForAssembly(string assemblyInfoName, [NotNullWhen(true)] out ActivitiesAssemblyInformation activitiesAssemblyInformation);
    }
}
