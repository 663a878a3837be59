/*
 * Loads the activity types of a project's assemblies into one shared ActivitiesContext that
 * designers and the toolbox read. FireRegistration cancels and waits for any earlier run, then
 * starts a background task. That task keeps the assemblies that reference System.Activities and
 * sets up the metadata services. It registers designers for each activity type and collects
 * browsable types, factory types and metadata. Last, it reads type information on the dispatcher
 * thread. GetContextAsync, GetAllMetadataAsync and WaitRegistrationAsync wait until
 * FireRegistration has run at least once and then for the latest task. Cancellation is logged
 * rather than thrown, and _context is the one instance every run writes into.
 */
#nullable enable

using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services;
using UiPath.Studio.Project;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;
using UiPath.Shared.Extensions;
using Activity = System.Activities.Activity;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal sealed class ActivitiesRegistrationService : IActivitiesRegistrationService
    {
        /// <summary>
        /// Key used to look up metadata already stored for the system activities assembly;
        /// InitializeSystemActivities prefers that stored metadata over the metadata the reader
        /// loads.
        /// </summary>
        private const string UiPathSystemActivitiesAssembly = "UiPath.System.Activities";
        /// <summary>
        /// Task of the latest run, null until the first FireRegistration; WaitRegistrationAsync
        /// reads it only after _waitForRegistration has completed, which happens after this is
        /// assigned.
        /// </summary>
        private Task? _registrationTask;
        /// <summary>
        /// Source for the current run's token; null before the first run and after
        /// CancelRegistrationAsync, so a second cancel returns at once.
        /// </summary>
        private CancellationTokenSource? _cts;
        private readonly IDesignerAssemblyFilterService _assemblyFilter;
        private readonly IMetadataApiRegistrationService _metadataApiRegistrationService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IDefaultDesignerService _defaultDesignerService;
        private readonly ISettingsServiceWrapper _settingsServiceWrapper;
        private readonly IPerformanceLog _performanceLog;
        private readonly IActivityViewModelService _activityViewModelService;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IActivitiesMetadataService _activitiesMetadataService;
        /// <summary>
        /// Completed once by the first FireRegistration and never reset, so after that first run
        /// every wait goes straight on to awaiting _registrationTask.
        /// </summary>
        private readonly TaskCompletionSource<bool> _waitForRegistration = new();
        /// <summary>
        /// Single context reused by every run; each run adds its assemblies and types here rather
        /// than replacing it.
        /// </summary>
        private readonly ActivitiesContext _context = new();
        /// <summary>
        /// Cleared at the start of each registration run.
        /// </summary>
        private readonly List<IRegisterMetadata> _newMetadataList = new ();
        private readonly List<IRegisterWorkflowDesignApi> _newApiRegistrations = new ();

        public ActivitiesRegistrationService(
            IDesignerAssemblyFilterService assemblyFilter,
            IMetadataApiRegistrationService metadataApiRegistrationService,
            IDispatcherService dispatcherService,
            IDefaultDesignerService defaultDesignerService,
            ISettingsServiceWrapper settingsServiceWrapper,
            IPerformanceLog performanceLog,
            IActivityViewModelService activityViewModelService,
            IProjectWrapper projectWrapper,
            IActivitiesMetadataService activitiesMetadataService)
        {
            _assemblyFilter = assemblyFilter;
            _metadataApiRegistrationService = metadataApiRegistrationService;
            _dispatcherService = dispatcherService;
            _defaultDesignerService = defaultDesignerService;
            _settingsServiceWrapper = settingsServiceWrapper;
            _performanceLog = performanceLog;
            _activityViewModelService = activityViewModelService;
            _projectWrapper = projectWrapper;
            _activitiesMetadataService = activitiesMetadataService;
        }

        /// <summary>
        /// View models are built only for non-Windows targets; when false, system activities go
        /// straight into the browsable list and cross-platform processing is skipped.
        /// </summary>
        private bool IsViewModelSupported => _projectWrapper.GetTargetFramework() != TargetFramework.Windows;

        public async Task<ActivitiesContext> GetContextAsync()
        {
            // Returns only after the current run finishes, so callers never see a context that is
            // still being filled.
            await WaitRegistrationAsync();
            return _context;
        }

        public void FireRegistration(IAssemblyContainer container, ProjectProfile projectProfile, TargetFramework projectTargetFramework)
        {
            // Blocks until any previous run has ended, so two tasks never write _context at once
            // and the old _cts is disposed before being replaced.
            CancelRegistrationAsync().Wait();
            MetadataStoreGlobalLock.SyncLockInstances();

            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            // Passing the token to Task.Run means a cancel before the delegate starts leaves the
            // task Canceled, which WaitRegistrationAsync catches.
            _registrationTask = Task.Run(async () =>
            {
                using var _ = _performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(name: "Register Activities Root");
                try
                {
                    // Every container assembly is shown in the designer filter, but only those
                    // that reference System.Activities become activity assemblies below.
                    MakeAssembliesBrowsable(container.Assemblies);
                    var newAssemblies = GetActivitiesAssemblies(container.Assemblies);
                    _context.AddAssemblies(newAssemblies);
                    _newMetadataList.Clear();
                    _newApiRegistrations.Clear();

                    _activitiesMetadataService.Initialize(_context, token);
                    await _metadataApiRegistrationService.SetupActivitiesAsync(_context, projectProfile, token);

                    // Custom attributes and the ActivityBuilder designer are registered only when
                    // the context reports IsNew.
                    if (_context.IsNew)
                    {
                        await RegisterCustomAttributes();
                    }

                    await InitializeAllActivities(projectTargetFramework, token);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation thrown inside the run is swallowed here, so the task completes
                    // normally; any other exception faults the task and is rethrown to whoever
                    // awaits WaitRegistrationAsync.
                    Trace.TraceWarning("ActivitiesRegistrationService.FireRegistration cancelled.");
                }
            }, token);
            // Set after _registrationTask is assigned so waiters never await a null task;
            // TrySetResult makes later calls a no-op.
            _waitForRegistration.TrySetResult(true);
        }

        private async Task InitializeAllActivities(TargetFramework projectTargetFramework, CancellationToken token)
        {
            // Order matters: SetActivitiesTypeInformation walks the full BrowsableActivitiesTypes
            // list, so it runs after both assembly and system activities have been added.
            InitializeActivitiesFromAssemblies(projectTargetFramework, token);
            if (_context.IsNew)
            {
                InitializeSystemActivities(projectTargetFramework);
            }

            await SetActivitiesTypeInformation(token);
        }

        /// <summary>
        /// Runs both registrations on the dispatcher thread and awaits them, so they are done
        /// before activities are initialized.
        /// </summary>
        private async Task RegisterCustomAttributes() =>
            await _dispatcherService.InvokeAsync(() =>
            {
                RegisterAttributesForCustomTypes();
                RegisterActivityBuilderDesigner();
            });

        private static void RegisterAttributesForCustomTypes() =>
            CustomActivityMetadata.RegisterAttributesForCustomTypes();

        /// <summary>
        /// TypeDescriptor attaches the designer attribute at runtime without changing the
        /// ActivityBuilder type itself.
        /// </summary>
        private void RegisterActivityBuilderDesigner() =>
            TypeDescriptor.AddAttributes(typeof(ActivityBuilder), new DesignerAttribute(typeof(ActivityTypeDesigner)));

        private static IReadOnlyCollection<IAssemblyInfo> GetActivitiesAssemblies(IReadOnlyCollection<IAssemblyInfo> assemblies) =>
            assemblies.Where(o => o.Assembly.HasSystemActivitiesReference()).ToList();

        private void MakeAssembliesBrowsable(IReadOnlyCollection<IAssemblyInfo> assemblies)
        {
            assemblies
                .Select(ai => ai.Assembly)
                .ForEach(_assemblyFilter.ShowAssembly);
        }

        /// <summary>
        /// Business types also get EnsureActivityInfo; the filter attribute tags each type with its
        /// toolbox category, and a type in both lists receives both filters.
        /// </summary>
        private static void EnsureAllActivitiesHaveNecessaryAttributes(
            IEnumerable<Type> businessActivityTypes,
            IEnumerable<Type> developmentActivityTypes)
        {
            foreach (var businessActivityType in businessActivityTypes)
            {
                businessActivityType.EnsureActivityInfo();
                TypeDescriptor.AddAttributes(businessActivityType, new ToolboxItemFilterAttribute("Business"));
            }

            foreach (var developmentActivityType in developmentActivityTypes)
            {

                TypeDescriptor.AddAttributes(developmentActivityType, new ToolboxItemFilterAttribute("Development"));
            }
        }

        public async Task CancelRegistrationAsync()
        {
            // When FireRegistration never ran there is nothing to cancel, and returning here also
            // avoids awaiting the never-completed _waitForRegistration.
            if (_cts is null)
            {
                return;
            }
            _cts.Cancel();
            _cts.Dispose();
            _cts = null;
            await WaitRegistrationAsync();
        }

        public async Task WaitRegistrationAsync()
        {
            // Gate first: before the first FireRegistration, _registrationTask is still null.
            await _waitForRegistration.Task;
            try
            {
                // Only a Canceled task reaches the catch, because cancellation inside the delegate
                // is already caught in FireRegistration.
                await _registrationTask!;
            }
            catch (OperationCanceledException)
            {
                Trace.TraceWarning("ActivitiesRegistrationService registration cancelled before it started.");
            }
        }

        private void InitializeActivitiesFromAssemblies(TargetFramework projectTargetFramework, CancellationToken token)
        {
            using var _ = _performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(name: "InitializeActivitiesFromAssemblies");
            // A null settings object or a null hidden list gives an empty set, so no activity is
            // hidden.
            var hiddenActivities = new HashSet<string>(_settingsServiceWrapper.GetActivitiesManagerSettings()?.HiddenActivities
                                                        ?? new List<string>());
            foreach (var assemblyInfo in _context.NewAssemblies)
            {
                Trace.TraceInformation("Found activities assembly: " + assemblyInfo.Assembly.FullName);
                InitializeActivities(assemblyInfo, hiddenActivities, projectTargetFramework, token);
            }
        }

        private void InitializeSystemActivities(TargetFramework projectTargetFramework)
        {
            // Two category lists; EnsureAllActivitiesHaveNecessaryAttributes tags them as
            // Development and Business before they are merged.
            var activities = UiPath.Studio.Workflow.ActivitiesMetadata.DefaultActivitiesMetadata.GetActivities("Development");
            var businessActivities = UiPath.Studio.Workflow.ActivitiesMetadata.DefaultActivitiesMetadata.GetActivities("Business");
            EnsureAllActivitiesHaveNecessaryAttributes(businessActivities, activities);

            // A type present in both lists appears only once in allActivities.
            var allActivities = activities.Union(businessActivities).Distinct();

            if (!IsViewModelSupported)
            {
                // On Windows targets every system activity is browsable, with no designer,
                // metadata or factory registration.
                _context.BrowsableActivitiesTypes.AddRange(allActivities);
                return;
            }

            // The reader is built from the assembly of the first activity; First throws
            // InvalidOperationException if both lists are empty.
            var systemReader = new SystemActivitiesMetadataReader(allActivities.First().Assembly, projectTargetFramework);

            InitializeCrossPlatformActivitiesFromSystemActivities(systemReader.SystemAssembly, systemReader.MetadataAssembly, systemReader.Metadata);
            var metadataActivities = GetActivitiesAssembliesInformationDictionary(systemReader.Metadata);

            Dictionary<string, ActivityInformation> oldMetadataActivities;
            // Stored metadata is checked first below, so an entry found there wins over the same
            // FullName in the reader's metadata.
            if (_activitiesMetadataService.TryGetMetadataForAssembly(UiPathSystemActivitiesAssembly, out var oldMetadata))
            {
                oldMetadataActivities = GetActivitiesAssembliesInformationDictionary(oldMetadata!);
            }
            else
            {
                oldMetadataActivities = new Dictionary<string, ActivityInformation>();
            }

            foreach (var activity in allActivities)
            {
                // Lookup and designer registration use the normalized type, while the browsable
                // lists keep the original activity type.
                var activityType = ActivityHelper.NormalizeActivityType(activity);

                if (oldMetadataActivities.TryGetValue(activityType.FullName!, out var info) ||
                    metadataActivities.TryGetValue(activityType.FullName!, out info))
                {
                    RegisterDefaultDesigner(activityType, info);
                    AddToBrowsableTypes(activity, info, projectTargetFramework);
                }
                else
                {
                    // If there is no metadata about the activity...
                    _context.BrowsableActivitiesTypes.Add(activity);
                }
            }
        }

        private void InitializeActivities(
            IAssemblyInfo assemblyInfo,
            HashSet<string> hiddenActivities,
            TargetFramework projectTargetFramework,
            CancellationToken token)
        {
            // Only concrete classes are candidates; IsActivityOrFactory filters them further
            // inside the loop.
            var activityTypes = assemblyInfo.ExportedTypes
                                            .Where(t => !t.IsAbstract && t.IsClass);

            // The bool result is discarded; a null out value means no metadata. Cross-platform
            // processing needs both metadata and a resource assembly.
            _ = _activitiesMetadataService.TryGetMetadataForAssembly(assemblyInfo.Name, out var activitiesAssemblyInfo);
            if (activitiesAssemblyInfo != null && _activitiesMetadataService.TryGetResourceAssembly(assemblyInfo, out var resourceAssemblyInfo))
            {
                InitializeCrossPlatformActivities(assemblyInfo.Assembly, resourceAssemblyInfo!.Assembly, activitiesAssemblyInfo);
            }

            // With no metadata the dictionary is empty, so every lookup below yields null
            // metadata, which AddToBrowsableTypes rejects for Portable targets unless the assembly
            // is a coded workflow.
            activitiesAssemblyInfo ??= new ActivitiesAssemblyInformation();
            var activitiesMetadataInformation = GetActivitiesAssembliesInformationDictionary(activitiesAssemblyInfo);

            foreach (var exportedType in activityTypes)
            {
                // Checked for each type, so a cancel stops the loop mid-assembly; the exception is
                // caught in FireRegistration.
                token.ThrowIfCancellationRequested();
                if (!exportedType.IsActivityOrFactory() || ActivitiesManagerHelper.IsHiddenActivity(hiddenActivities, exportedType))
                {
                    continue;
                }

                // A missing entry leaves activityMetadata null; the designer is still registered
                // for the type.
                activitiesMetadataInformation.TryGetValue(exportedType.FullName!, out var activityMetadata);
                RegisterDefaultDesigner(exportedType, activityMetadata);
                AddToBrowsableTypes(exportedType, activityMetadata, projectTargetFramework);
            }
        }

        /// <summary>
        /// Keeps the first entry for each FullName, for example two entries named A.B become one,
        /// so ToDictionary does not throw on duplicate keys.
        /// </summary>
        private static Dictionary<string, ActivityInformation> GetActivitiesAssembliesInformationDictionary(ActivitiesAssemblyInformation activitiesAssembliesInformation) =>
            activitiesAssembliesInformation.Activities.GroupBy(a => a.FullName).Select(g => g.First()).ToDictionary(a => a.FullName);

        private void RegisterDefaultDesigner(Type exportedType, ActivityInformation? activityInfo)
        {
            _defaultDesignerService.RegisterDesigner(exportedType, activityInfo);
        }

        /// <summary>
        /// Returns ActivityDesignerFactory&lt;T&gt; for a closed activity type, or null when the
        /// type cannot be closed or construction throws.
        /// </summary>
        private static Type? WrapExportedType(Type exportedType, ActivityInformation? activityMetadata)
        {
            try
            {
                if (exportedType.IsGenericType)
                {
                    Type? defaultArgumentType = null;
                    // The name is resolved case-insensitively, first in the activity's own
                    // assembly and then through Type.GetType; neither throws when the type is not
                    // found.
                    if (!string.IsNullOrEmpty(activityMetadata?.DefaultArgumentType))
                    {
                        defaultArgumentType =
                            exportedType.Assembly.GetType(activityMetadata!.DefaultArgumentType!, false, true) ??
                            Type.GetType(activityMetadata.DefaultArgumentType!, false, true);
                    }

                    // A constrained generic parameter with no resolvable default yields null,
                    // since object may not satisfy the constraint; e.g. Foo<T> where T : struct
                    // with no DefaultArgumentType.
                    bool cannotSpecifyDefaultArgumentTypeForConstrainedArguments =
                        exportedType.GetGenericArguments().Any(p => p.GetGenericParameterConstraints().Length > 0) &&
                        defaultArgumentType == null;

                    if (cannotSpecifyDefaultArgumentTypeForConstrainedArguments)
                    {
                        return null;
                    }

                    // Every generic parameter gets the same type: Foo<T1,T2> with
                    // DefaultArgumentType System.String becomes Foo<string,string>, and with none
                    // it becomes Foo<object,object>.
                    var args = exportedType.GetGenericArguments().Select(p => defaultArgumentType ?? typeof(object)).ToArray();
                    exportedType = exportedType.MakeGenericType(args);
                }

                return typeof(ActivityDesignerFactory<>).MakeGenericType(new[] { exportedType });
            }
            catch (Exception ex)
            {
                // MakeGenericType throws ArgumentException when the chosen type breaks a
                // constraint; that error is traced and the type simply gets no factory.
                ex.Trace();
                return null;
            }
        }

        private void AddToBrowsableTypes(Type exportedType, ActivityInformation? activityMetadata, TargetFramework projectTargetFramework)
        {
            // A type counts as a coded workflow when its assembly references an assembly named
            // UiPath.CodedWorkflows.
            var isCodedWorkflow = exportedType is not null && exportedType.Assembly.GetReferencedAssemblies().Select(s => s.Name).Contains("UiPath.CodedWorkflows");

            // Portable targets drop types that have no metadata unless they are coded workflows;
            // e.g. a plain activity without metadata on Portable is skipped.
            if ((projectTargetFramework == TargetFramework.Portable && activityMetadata is null && !isCodedWorkflow) || exportedType == null)
            {
                return;
            }

            // Metadata marked Browsable false or failing the capability check excludes the type
            // even when the type itself is browsable.
            if (activityMetadata?.Browsable == false ||
                !ActivityHelper.HasRequiredCapabilities(activityMetadata))
            {
                // exclude not browsable activities from the list
                return;
            }

            if (!exportedType.IsBrowsable())
            {
                return;
            }

            // The type stays browsable even when WrapExportedType returns null; it then has no
            // factory entry.
            _context.BrowsableActivitiesTypes.Add(exportedType);
            if (typeof(Activity).IsAssignableFrom(exportedType))
            {
                var wrappedType = WrapExportedType(exportedType, activityMetadata);
                if (wrappedType != null)
                {
                    _context.ActivityFactoryTypes.Add(exportedType, wrappedType);
                }
            }

            if (activityMetadata is not null)
            {
                // The indexer overwrites, so a later registration of the same type replaces its
                // metadata.
                _context.BrowsableActivitiesMetadata[exportedType] = activityMetadata;
            }
        }

        private void InitializeCrossPlatformActivities(Assembly activitiesAssembly, Assembly resourcesAssemblies,
                                                       ActivitiesAssemblyInformation activitiesAssembliesInformation)
        {
            // Cross-platform view models are skipped on Windows targets.
            if (!IsViewModelSupported)
            {
                return;
            }

            _activityViewModelService.ProcessActivities(_context, activitiesAssembly, resourcesAssemblies, activitiesAssembliesInformation);
        }

        private void InitializeCrossPlatformActivitiesFromSystemActivities(Assembly activitiesAssembly, Assembly resourcesAssemblies, ActivitiesAssemblyInformation activitiesAssembliesInformation)
        {
            if (!IsViewModelSupported)
            {
                return;
            }

            _activityViewModelService.ProcessSystemActivities(_context, activitiesAssembly, resourcesAssemblies, activitiesAssembliesInformation);
        }

        private async Task SetActivitiesTypeInformation(CancellationToken token)
        {
            // Cancellation is checked once here; the loop on the dispatcher runs to the end once
            // started.
            token.ThrowIfCancellationRequested();
            await _dispatcherService.InvokeAsync(() =>
            {
                using var trace = _performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(name: "SetActivitiesTypeInformation");
                // Iterates every browsable type in the context, including those added by earlier
                // runs.
                foreach (var actType in _context.BrowsableActivitiesTypes)
                {
                    TrySetActivityTypeInformation(actType);
                }
            });
        }
        /// <summary>
        /// Parses the type's Description text; when nothing can be parsed, any existing entry for
        /// the type is left as it was.
        /// </summary>
        private void TrySetActivityTypeInformation(Type activityType)
        {
            var description = activityType.Description();
            var info = WorkflowInformationHelper.DeserializeTypeInformation(description);
            if (info != null)
            {
                _context.BrowsableActivitiesTypesInfo[activityType] = info;
            }
        }

        public async Task<IEnumerable<ActivitiesAssemblyInformation>> GetAllMetadataAsync()
        {
            // Waits for the current run so the returned metadata includes what that run loaded.
            await WaitRegistrationAsync();
            return _activitiesMetadataService.GetAllMetadata();
        }
    }
}
