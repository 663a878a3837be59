/*
 * Finds and runs the designer registration contracts of activity assemblies. SetupActivitiesAsync
 * clears the cached lists and scans the concrete exported classes of each new assembly, creating
 * an instance when a class implements IRegisterMetadata or else IRegisterWorkflowDesignApi. It
 * then appends the API registrations supplied by the metadata service. Next, on the dispatcher, it
 * registers the built-in designer metadata and default attributes, then every API registration,
 * then every metadata registration. A registration that throws is traced and skipped, while
 * cancellation is checked between steps and propagates.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.RegistrationContract;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Project;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow;
using UiPath.Studio.Workflow.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public class MetadataApiRegistrationService : IMetadataApiRegistrationService
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IInstanceCreator _activator;
        private readonly IWorkflowDesignApiRegistration _apiRegistrationService;
        private readonly IPerformanceLog _performanceLog;
        private readonly IProfile _profile;
        private readonly IActivitySynonymService _activitySynonymService;
        private readonly IActivitiesMetadataService _activitiesMetadataService;
        /// <summary>
        /// Filled by Initialize and consumed by RegisterApisAsync, these lists are emptied at the
        /// start of each setup.
        /// </summary>
        private readonly List<IRegisterMetadata> _metadataList = new();
        private readonly List<IRegisterWorkflowDesignApi> _apiRegistrations = new();

        public MetadataApiRegistrationService(IDispatcherService dispatcherService, IInstanceCreator activator, IWorkflowDesignApiRegistration apiRegistration, IPerformanceLog performanceLog, IProfile profile, IActivitySynonymService activitySynonymService, IActivitiesMetadataService activitiesMetadataService)
        {
            _dispatcherService = dispatcherService;
            _activator = activator;
            _apiRegistrationService = apiRegistration;
            _performanceLog = performanceLog;
            _profile = profile;
            _activitySynonymService = activitySynonymService;
            _activitiesMetadataService = activitiesMetadataService;
        }

        public async Task SetupActivitiesAsync(ActivitiesContext context, ProjectProfile projectProfile,
            CancellationToken token)
        {
            // The cache is cleared first so that registrations from a previous setup are not
            // registered again. Initialize then scans only the context's NewAssemblies.
            ResetCache();
            Initialize(context, token);
            await RegisterMetadataAndApisAsync(projectProfile, token);
        }

        private async Task RegisterMetadataAndApisAsync(ProjectProfile projectProfile, CancellationToken token)
        {
            // Built-in defaults are registered before any contract found in the package
            // assemblies.
            await RegisterPredefinedAssembliesAsync(token);
            await RegisterApisAsync(projectProfile, token);
        }

        private void Initialize(ActivitiesContext context, CancellationToken token)
        {
            foreach (var assemblyInfo in context.NewAssemblies)
            {
                Trace.TraceInformation("Found activities assembly: " + assemblyInfo.Assembly.FullName);

                ProcessAssembly(assemblyInfo, token);
            }

            // These come from the metadata service and are appended after the ones found in the
            // assemblies, so they register last.
            _apiRegistrations.AddRange(_activitiesMetadataService.GetApiRegistrationsFromMetadata());
        }

        /// <summary>
        /// Returns null when the type does not implement T, when activation yields null or
        /// something that is not a T, or when construction throws. A thrown error is traced, and
        /// the caller reads null as "not this contract".
        /// </summary>
        private T CreateInstance<T>(Type exportedType) where T : class
        {
            if (typeof(T).IsAssignableFrom(exportedType))
            {
                try
                {
                    var result = _activator.CreateInstance(exportedType) as T;
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(
                        $"{nameof(ActivitiesRegistrationService)}.{nameof(CreateInstance)}: {ex.Message}");
                }
            }

            return default;
        }

        /// <summary>
        /// The catch lets one failing registration be traced with its runtime type while the others
        /// still run. Exceptions thrown outside registerAction, such as cancellation checks, are
        /// not caught here.
        /// </summary>
        private static void SafeRegister<T>(T registry, Action<T> registerAction)
            where T : class
        {
            Trace.TraceInformation("Registering contract: " + typeof(T).FullName);
            try
            {
                registerAction(registry);
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(ActivitiesRegistrationService)}.{nameof(SafeRegister)} Error while registering {registry.GetType().FullName}");
            }
        }

        /// <summary>
        /// Two separate dispatcher invocations make every API registration finish before any
        /// metadata registration starts. A cancellation inside either loop throws out of it and
        /// skips the remaining items.
        /// </summary>
        private async Task RegisterApisAsync(ProjectProfile projectProfile, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            await _dispatcherService.InvokeAsync(() =>
            {
                using (_performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(name: "Register API"))
                {
                    foreach (var registration in _apiRegistrations)
                    {
                        token.ThrowIfCancellationRequested();

                        SafeRegister(registration, m => _apiRegistrationService.Register(m));
                    }
                }
            });

            await _dispatcherService.InvokeAsync(() =>
            {
                using (_performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(name: "Register Metadata"))
                {
                    foreach (var registration in _metadataList)
                    {
                        token.ThrowIfCancellationRequested();

                        // For each metadata contract the profile is set first, then the contract
                        // is registered with the design API service, then its own Register runs.
                        // An exception stops only the remaining steps for that contract.
                        SafeRegister(registration, metadata =>
                        {
                            TrySetProfileInformation(metadata, projectProfile);
                            _apiRegistrationService.Register(metadata);
                            metadata.Register();
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Reflection finds properties named Profile and ProjectType, public or not, instance or
        /// static. Both must exist and be writable, or neither is set. Profile receives the profile
        /// key and ProjectType receives projectProfile.ToString().
        /// </summary>
        private void TrySetProfileInformation(IRegisterMetadata metadata, ProjectProfile projectProfile)
        {
            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var profileProperty = metadata.GetType().GetProperty("Profile", bindingFlags);
            var projectTypeProperty = metadata.GetType().GetProperty("ProjectType", bindingFlags);

            if (profileProperty is not null && profileProperty.CanWrite && projectTypeProperty is not null && projectTypeProperty.CanWrite)
            {
                profileProperty.SetValue(metadata, _profile.ProfileKey);
                projectTypeProperty.SetValue(metadata, projectProfile.ToString());
            }
        }
        
        private async Task RegisterPredefinedAssembliesAsync(CancellationToken token)
        {
            await _dispatcherService.InvokeAsync(() =>
            {
                new System.Activities.Core.Presentation.DesignerMetadata().Register();
                DefaultActivitiesMetadata.RegisterDefaultAttributes(_profile.ProfileKey);
                CustomActivityMetadata.RegisterDefaultAttributes(_profile);
                CustomActivityMetadata.RegisterSynonyms(_activitySynonymService, _profile.ProfileKey);
            });
            // Cancellation is checked only after the defaults have been registered.
            token.ThrowIfCancellationRequested();
        }

        private void ProcessAssembly(IAssemblyInfo assemblyInfo, CancellationToken token)
        {
            // Only non-abstract classes are considered. A class implementing both contracts is
            // kept only as metadata, because of the continue below.
            foreach (var exportedType in assemblyInfo.ExportedTypes.Where(t => !t.IsAbstract && t.IsClass))
            {
                token.ThrowIfCancellationRequested();

                var metadataRegistration = CreateInstance<IRegisterMetadata>(exportedType);
                if (metadataRegistration != null)
                {
                    _metadataList.Add(metadataRegistration);
                    continue;
                }

                var workflowApiRegistration = CreateInstance<IRegisterWorkflowDesignApi>(exportedType);
                if (workflowApiRegistration != null)
                {
                    _apiRegistrations.Add(workflowApiRegistration);
                }
            }
        }

        private void ResetCache()
        {
            _metadataList.Clear();
            _apiRegistrations.Clear();
        }
    }
}
