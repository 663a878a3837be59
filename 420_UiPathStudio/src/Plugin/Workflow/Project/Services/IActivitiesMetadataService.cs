/*
 * Declares the metadata queries used during activity setup: an Initialize call that takes an
 * ActivitiesContext, then lookups for package bindings, activity factory types keyed by string,
 * design-API registrations, and per-assembly resources and information.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;
using UiPath.StudioWeb.StudioCommon.Bindings;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

public interface IActivitiesMetadataService
{
    void Initialize(ActivitiesContext context);

    IEnumerable<ActivityPackageBindings> GetBindingsMetadata();

    ConcurrentDictionary<string, Type> GetActivitiesFactoriesFromMetadata();

    IReadOnlyCollection<IRegisterWorkflowDesignApi> GetApiRegistrationsFromMetadata();

    /// <summary>
    /// Both Try methods return false when nothing is found, in which case the out value should not
    /// be used.
    /// </summary>
    bool TryGetResources(IAssemblyInfo activitiesAssembly, out ActivitiesResources resources);

    bool TryGetMetadataForAssembly(string assemblyInfoName, out ActivitiesAssemblyInformation activitiesAssemblyInformation);
}
