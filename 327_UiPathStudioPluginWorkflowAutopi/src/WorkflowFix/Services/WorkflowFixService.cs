/*
 * Asks the Autopilot service for a fix to a workflow's errors and applies a returned fix to the
 * open designer. GetFixSuggestion serializes the designer's root activity under an optional
 * timeout, builds a request from the errors, the object definitions and the argument, variable and
 * placeholder types, then sends it, blanking the fixed workflow if it fails to deserialize
 * cleanly. Visual Basic workflows that already deserialize and validate cleanly are returned
 * unchanged without a request. ApplySuggestion deserializes the fix again, merges the designer's
 * arguments and variables into it on the dispatcher, replaces the root and then queues navigation.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using UiPath.Activities.Api.Base;
using UiPath.LanguageModel.Workflow;
using UiPath.LanguageModel.Workflow.Factories;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Triggers;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services
{
    /// <summary>
    /// Exposes EnableWorkflowFix as its feature flag and sends requests through _autopilotClient,
    /// inherited from BaseGenerationService.
    /// </summary>
    internal class WorkflowFixService : BaseGenerationService, IWorkflowFixService, IWithObservableAvailability
    {
        /// <summary>
        /// Joined to the project path to form the ProjectJsonPath given to the serializer.
        /// </summary>
        private const string ProjectFile = "project.json";
        private readonly IFileSystem _fileSystem;
        private readonly IAssemblyContainer _assemblyContainer;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IActivityFactory _activityFactory;
        /// <summary>
        /// Invoked each time a deserializer is built, so every deserialization asks the factory for
        /// a generator.
        /// </summary>
        private readonly Func<IJitGeneratorService> _jitGeneratorService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IDesignerRepository _designerRepository;
        private readonly IActivitiesHandlingService _activitiesHandlingService;
        private readonly IAutopilotAnalyticsService _autopilotAnalyticsService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IWorkflowInfoService _workflowInfoService;
        private readonly IPlaceholderVariablesService _placeholderVariablesService;
        private readonly IObjectModelService _objectModelService;
        private readonly IAccessProvider _accessProvider;
        /// <summary>
        /// Built once in the constructor and shared by every deserializer, and its IsTrigger value
        /// is copied into the serialization options so that both directions agree.
        /// </summary>
        private readonly DeserializationOptions _deserializationOptions;
        private readonly IAutopilotConfigurationProvider _autopilotConfigurationProvider;

        public override string FeatureFlag => "EnableWorkflowFix";

        public WorkflowFixService(
            IAutopilotClient client,
            IFileSystem fileSystem,
            IAssemblyContainer assemblyContainer,
            IProjectWrapper projectWrapper,
            IActivityFactory activityFactory,
            Func<IJitGeneratorService> jitGeneratorService,
            IConnectionSettingsService connectionSettingsService,
            IDesignerRepository designerRepository,
            IActivitiesHandlingService activitiesHandlingService,
            IAutopilotAnalyticsService autopilotAnalyticsService,
            IProfile profile,
            IDispatcherService dispatcherService,
            IWorkflowInfoService workflowInfoService,
            IPlaceholderVariablesService placeholderVariablesService,
            IObjectModelService objectModelService,
            IAccessProvider accessProvider,
            IAutopilotConfigurationProvider autopilotConfigurationProvider,
            ITriggerDetection triggerDetection)
            : base(client, profile)
        {
            _fileSystem = fileSystem;
            _assemblyContainer = assemblyContainer;
            _projectWrapper = projectWrapper;
            _activityFactory = activityFactory;
            _jitGeneratorService = jitGeneratorService;
            _connectionSettingsService = connectionSettingsService;
            _designerRepository = designerRepository;
            _activitiesHandlingService = activitiesHandlingService;
            _autopilotAnalyticsService = autopilotAnalyticsService;
            _dispatcherService = dispatcherService;
            _workflowInfoService = workflowInfoService;
            _placeholderVariablesService = placeholderVariablesService;
            _objectModelService = objectModelService;
            _accessProvider = accessProvider;
            // The expression language is read from the project only once, here, and activity ids
            // are included to match IncludeActivityIds on the serialization side.
            _deserializationOptions = new DeserializationOptions()
            {
                ExpressionLanguage = projectWrapper.GetExpressionLanguage().ConvertToAutopilotExpressionLanguageFormat(),
                IncludeActivityIds = true,
                UseFallbackTrigger = false,
                IsTrigger = triggerDetection.IsLocalOrIntegrationTrigger
            };
            _autopilotConfigurationProvider = autopilotConfigurationProvider;
        }

        /// <summary>
        /// Returns null when the file has no designer with an activity builder, when serialization
        /// is cancelled or times out, or when anything throws. Otherwise it returns a response
        /// whose FixedWorkflow is empty if the service's fix does not deserialize cleanly.
        /// </summary>
        public async Task<WorkflowFixResponseModel> GetFixSuggestion(string workflowFilePath, List<string> errors, CancellationToken ct = default)
        {
            var workflowDesigner = _designerRepository.GetDesignerByFilePath(workflowFilePath);

            if (workflowDesigner is not IDesignerOwner designerOwner || designerOwner.GetActivityBuilder() is not { } activityBuilder)
            {
                return null;
            }

            // Path is accessed null-conditionally, so workflowName can be null and is sent that
            // way.
            var workflowName = _fileSystem.Path?.GetFileNameWithoutExtension(workflowFilePath);
            try
            {
                var serializationOptions = new SerializationOptions
                {
                    ProjectJsonPath = Path.Combine(_projectWrapper.GetProjectPath(), ProjectFile),
                    SkipNull = false,
                    SimulateModelOutput = false,
                    ReplaceWriteLine = false,
                    EnhanceSystemActivities = true,
                    IncludeActivityIds = true,
                    IsTrigger = _deserializationOptions.IsTrigger
                };

                var lmSerializer = SerializationFactory.CreateSerializer(_assemblyContainer, serializationOptions: serializationOptions);

                using var timeoutCts = new CancellationTokenSource();
                // The linked source cancels serialization on either the timeout or the caller's
                // token, and both sources are disposed when the try block ends.
                using var serializationCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, ct);

                // With DisableSerializationTimeout set, only the caller's token can cancel
                // serialization.
                if (!_autopilotConfigurationProvider.Configuration.DisableSerializationTimeout)
                {
                    timeoutCts.CancelAfter(AutopilotClientConstants.DefaultSerializationTimeout);
                }

                string serializedWorkflow;
                try
                {
                    var serializedWorkflowResult = await lmSerializer.SerializeAsModelAsync(activityBuilder, false, _activitiesHandlingService.GetChildrenActivitiesCallback(workflowDesigner), ct: serializationCts.Token);

                    serializedWorkflow = serializedWorkflowResult.ToString();
                }
                catch (OperationCanceledException)
                {
                    // Any cancellation here, whether from the caller or from the timeout, is
                    // tracked as a serialization timeout, with the errors joined by ";" and a
                    // newline, and yields null.
                    TrackSerializationTimeout(workflowFilePath, string.Join(";\n" , errors));
                    return null;
                }

                // ExtractObjectDefinitions is awaited inside the initializer with the caller's
                // token, not the serialization token.
                var request = new WorkflowFixRequestModel
                {
                    CurrentWorkflow = serializedWorkflow,
                    TargetFramework = _projectWrapper.GetTargetFramework().ToString(),
                    WorkflowName = workflowName,
                    Errors = errors,
                    Objects = await _objectModelService.ExtractObjectDefinitions(ct),
                    AvailableAdditionalTypeDefinitions = GetAdditionalTypesInfo(workflowDesigner)
                };

                // The Visual Basic early return below carries the request's CorrelationId as its
                // Id; on the API path this whole object is replaced by the reply.
                WorkflowFixResponseModel response = new()
                {
                    Id = request.CorrelationId,
                };

                // For Visual Basic projects, a workflow that already deserializes and validates without
                // errors is returned unchanged with an explanatory reasoning; otherwise a fix request
                // is sent to the API as usual.
                if (_projectWrapper.GetExpressionLanguage() == UiPath.Project.ExpressionLanguage.VisualBasic)
                {
                    var originalWorkflow = await Deserialize(serializedWorkflow);
                    // A workflow that failed to deserialize has no activity to validate, so no
                    // validation result is produced for it.
                    var valResult = originalWorkflow?.Activity == null ? null : ActivityValidationServices.Validate(originalWorkflow.Activity, new ValidationSettings()
                    {
                        SkipValidatingRootConfiguration = true,
                        ForceExpressionCache = false,
                    });

                    // Both error lists must be empty. A null from either deserialization or
                    // validation skips the early return, and the request goes to the API.
                    if (originalWorkflow is { Errors.Count: 0 } && valResult is { Errors.Count: 0 })
                    {
                        response.FixedWorkflow = serializedWorkflow;
                        response.Reasoning = Resources.Autopilot_WorkflowFix_VBSyntaxRelatedIssues;
                        return response;
                    }
                }

                // The request uses SmallRequestTimeout and the caller's token.
                response = await _autopilotClient.RequestAsync<WorkflowFixRequestModel, WorkflowFixResponseModel>(
                    request,
                    AutopilotClientConstants.SmallRequestTimeout,
                    ct);

                // A null or erroring deserialization clears FixedWorkflow to an empty string, and
                // the rest of the response is still returned unchanged.
                var fixedWorkflow = await Deserialize(response);
                if (HasErrors(fixedWorkflow))
                {
                    response.FixedWorkflow = string.Empty;
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                // Cancellation of the object extraction or of the request also ends here,
                // returning null without tracing.
                return null;
            }
            catch (Exception e)
            {
                // Any other failure is traced and reported to the caller as null, the same as
                // having no suggestion.
                e.Trace();
                return null;
            }
        }

        /// <summary>
        /// Renders the types of workflow arguments, variables and in-scope placeholder variables as
        /// type-definition text, one member and one definition per line, with short namespace names
        /// and a search depth of 1.
        /// </summary>
        private string GetAdditionalTypesInfo(IWorkflowDesigner designer)
        {
            // GetCurrentValue yields the underlying objects; the two queries below keep only
            // DynamicActivityProperty and Variable items and drop everything else.
            var arguments = _workflowInfoService.GetAllArgumentsAndVariables(designer)
                .Select(p => p.GetCurrentValue());

            var argumentTypes = from argument in arguments.OfType<DynamicActivityProperty>()
                                select argument.Type;
            var variableTypes = from variable in arguments.OfType<Variable>()
                                select variable.Type;
            // A null placeholder mapping contributes no types instead of failing.
            var placeholderTypes = _placeholderVariablesService.GetInScopePlaceholderVariablesMapping(designer.GetRootModelItem())?.Values.Select(p => p.UnderlyingType) ?? Array.Empty<Type>();

            var types = argumentTypes.Concat(variableTypes).Concat(placeholderTypes);

            var typeDefinitionBuilder = new TypeDefinitionBuilder();
            return typeDefinitionBuilder.WithTypes(types)
                                        .WithClassMembersSeparator(Environment.NewLine)
                                        .WithTypeDefSeparator(Environment.NewLine)
                                        .FullyQualifyNamespaces(false)
                                        .WithMaxDfsDepths(depth: 1)
                                        .Build();
        }

        /// <summary>
        /// Returns false when the fix fails to deserialize or has errors, when the file has no
        /// designer, or when anything throws. The fix is deserialized again here rather than reused
        /// from GetFixSuggestion.
        /// </summary>
        public async Task<bool> ApplySuggestion(
            WorkflowFixResponseModel fixSuggestion,
            ErrorSource originalErrorSource)
        {
            try
            {
                var fixedWorkflow = await Deserialize(fixSuggestion);
                var designer = _designerRepository.GetDesignerByFilePath(originalErrorSource.File);

                if (designer == null || HasErrors(fixedWorkflow))
                {
                    return false;
                }

                // The path is resolved from the error's activity id before the root is replaced,
                // and it is used afterwards to navigate within the new tree.
                var activityPath = _activitiesHandlingService.GetActivityPath(originalErrorSource.ErrorDetails.ActivityId.IdRef, originalErrorSource.File);

                // Designer changes run on the dispatcher and are awaited, so the replacement
                // finishes before navigation is queued.
                await _dispatcherService.InvokeAsync(() =>
                {
                    // A root that is not a DynamicActivity leaves the designer untouched, and the
                    // method still returns true.
                    if (fixedWorkflow?.Activity is not DynamicActivity da)
                    {
                        return;
                    }

                    // The current designer's arguments are overlaid onto the fix's, and the merged
                    // list replaces the fix's properties entirely.
                    var newArgs = WorkflowUtils.OverlayNewArgs(designer, da);
                    da.Properties.Clear();
                    da.Properties.AddRange(newArgs);

                    // Variables are overlaid the same way using the project profile.
                    // Implementation is invoked in each check, and the merged variables are placed
                    // only when it yields a Sequence.
                    var newVars = WorkflowUtils.OverlayNewVars(designer, da, _projectWrapper.GetProjectProfile());
                    if (da.Implementation.Invoke() is Sequence seq1)
                    {
                        seq1.Variables.Clear();
                    }

                    if (da.Implementation.Invoke() is Sequence seq2)
                    {
                        seq2.Variables.AddRange(newVars);
                    }

                    // The fix's NamespacesToImport are passed along with the new root.
                    designer.ReplaceRootWithDynamicActivity(da, fixedWorkflow?.NamespacesToImport);
                });

                // Navigation is queued at Background priority and not awaited, so the method can
                // return true before it runs.
                _dispatcherService.BeginInvoke(
                    () => _activitiesHandlingService.NavigateToActivity(activityPath, originalErrorSource.File),
                    DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                ex.Trace(fixSuggestion?.FixedWorkflow);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports a serialization timeout as an AI analytics event that carries the joined errors,
        /// the timeout in milliseconds and the designer's activity count as extra data.
        /// </summary>
        private void TrackSerializationTimeout(string workflowFilePath, string errorsDescription)
        {
            var designer = _designerRepository.GetDesignerByFilePath(workflowFilePath);
            // -1 marks a missing designer or a missing activity list.
            var activitiesCount = designer?.GetAllActivities()?.Count() ?? -1;

            List<(string Key, object Value)> extraData = new()
            {
                ("ActivitiesCount", activitiesCount),
            };

            var analyticsEvent = new AiRequestData(AiRequestType.WorkflowFixSerializationTimeout, "serialization-timeout", errorsDescription, null, (float)AutopilotClientConstants.DefaultSerializationTimeout.TotalMilliseconds);
            _autopilotAnalyticsService.TrackAiEvent(analyticsEvent, extraData);
        }

        /// <summary>
        /// A null result, from a failed or skipped deserialization, counts as having errors.
        /// </summary>
        private bool HasErrors(ActivityGenerationResult fixedWorkflow)
        {
            return fixedWorkflow == null || fixedWorkflow.Errors.Any();
        }

        /// <summary>
        /// Deserializes the FixedWorkflow of a response; a null response gives null, and any
        /// exception is traced and gives null.
        /// </summary>
        private async Task<ActivityGenerationResult> Deserialize(WorkflowFixResponseModel fixSuggestion)
        {
            try
            {
                if (fixSuggestion == null)
                {
                    return null;
                }

                var deserializer = await GetDeserializer();

                return await deserializer.DeserializeAsync(fixSuggestion.FixedWorkflow);
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        /// <summary>
        /// Works like the response overload but on raw serialized text, and is used to check the
        /// original Visual Basic workflow.
        /// </summary>
        private async Task<ActivityGenerationResult> Deserialize(string workflow)
        {
            try
            {
                if (workflow == null)
                {
                    return null;
                }

                var deserializer = await GetDeserializer();
                return await deserializer.DeserializeAsync(workflow);
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        /// <summary>
        /// Builds a new deserializer on every call, so the organization and tenant ids come from
        /// the connection settings current at that moment.
        /// </summary>
        private async Task<ILMYamlDeserializer> GetDeserializer()
        {
            var connectionConfig = await _connectionSettingsService.GetCurrentSettings();

            return SerializationFactory.CreateDeserializer(
                                        _activityFactory,
                                        _jitGeneratorService(),
                                        _accessProvider,
                                        connectionConfig.OrganizationId,
                                        connectionConfig.TenantId,
                                        _deserializationOptions,
                                        _assemblyContainer);
        }
    }
}
