using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

/// <summary>
/// The design API registration that an activities package names in its metadata (its designer
/// registration type), for packages whose registration is declared there instead of found by
/// scanning.
/// </summary>
internal static class ActivitiesMetadataApiRegistrationService
{
    /// <summary>
    /// The type is looked up by name in the activities assembly first, then in the other loaded
    /// assemblies (its design assembly). Null when the metadata names none, no assembly holds it,
    /// it is no concrete IRegisterWorkflowDesignApi, or creating it fails (traced).
    /// </summary>
    public static IRegisterWorkflowDesignApi GetApiRegistrationIfAvailable(Assembly assembly, ActivitiesAssemblyInformation info, IEnumerable<Assembly> assemblies)
    {
        var typeName = info?.DesignerRegistrationType;
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        var registrationType = assembly.GetType(typeName, throwOnError: false)
            ?? assemblies.Where(a => a != assembly).Select(a => a.GetType(typeName, throwOnError: false)).FirstOrDefault(t => t != null);
        if (registrationType == null || registrationType.IsAbstract || !typeof(IRegisterWorkflowDesignApi).IsAssignableFrom(registrationType))
        {
            return null;
        }

        try
        {
            return (IRegisterWorkflowDesignApi)Activator.CreateInstance(registrationType);
        }
        catch (Exception ex)
        {
            ex.Trace($"{nameof(ActivitiesMetadataApiRegistrationService)}: unable to create {typeName}");
            return null;
        }
    }
}
