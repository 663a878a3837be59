/*
 * Configures one workflow activity automatically through the Autopilot service. ConfigureActivity
 * gathers the in-scope variables and arguments and the placeholder output variables, builds a
 * request from the configure-activity payload, and waits up to five seconds for the response. It
 * then passes the returned YAML back to the configure-activity service to rebuild the activity.
 * While that service handles expressions, a callback turns any referenced placeholder outputs into
 * real variables, and new variables are added to the root variable collection. A timeout,
 * unchanged YAML, a different activity type or any exception gives a failure result.
 */
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.ConfigureActivity.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Interfaces;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.ConfigureActivity.Services;

internal class AutomaticActivityConfigurationService : BaseGenerationService, IAutomaticActivityConfigurationService
{
    private readonly IConfigureActivityService _configureActivityService;
    private readonly IPlaceholderVariablesService _placeholderVariablesService;
    private readonly IProjectWrapper _projectWrapper;
    private readonly Lazy<IActivitiesWithOutputService> _activitiesWithOutputService;

    public AutomaticActivityConfigurationService(
        IAutopilotClient autopilotClient, 
        IProfile profile, 
        IProjectWrapper projectWrapper, 
        IConfigureActivityService configureActivityService,
        IPlaceholderVariablesService placeholderVariablesService,
        IActivitiesWithOutputFactory<IActivitiesWithOutputService> activitiesWithOutputService) : base(autopilotClient, profile)
    {
        _projectWrapper = projectWrapper;
        _configureActivityService = configureActivityService;
        _placeholderVariablesService = placeholderVariablesService;
        // The service is created only on first use. Its Value is null when the factory is null,
        // and the only caller guards that with ?. before creating variables.
        _activitiesWithOutputService = new Lazy<IActivitiesWithOutputService>(() => activitiesWithOutputService?.GetService());
    }

    /// <summary>
    /// Every exception from any step is traced and returned as a failure result. If
    /// activityModelItem is null, AddNewVariables adds nothing to the workflow.
    /// </summary>
    public async Task<AutoConfigureActivityResult> ConfigureActivity(ActivityBuilder activityBuilder, Activity activityToBeConfigured, ModelItem? activityModelItem, string workflowFilePath)
    {
        try
        {
            var inScopeVariablesAndArguments =
                ModelItemHelper.GetInScopeVariableAndArgumentContext(activityModelItem, true);

            // Maps the id reference of each producing activity to the placeholder outputs it
            // proposes. For example, two placeholders fed by one activity share a single key whose
            // list has two items.
            var args = new Dictionary<string, IList<ProposedOutVariable>>();
            var proposedOutputs = _placeholderVariablesService.GetInScopePlaceholderVariablesMapping(activityModelItem);
            foreach (var kvp in proposedOutputs)
            {
                var variableName = kvp.Key;
                var outputInfo = kvp.Value;

                var refId = outputInfo.Parent.Item.GetActivityIdRef();

                var proposedOutVar = new ProposedOutVariable(outputInfo.Name, variableName, outputInfo.UnderlyingType);

                if (!args.TryGetValue(refId, out var proposedOutVariables))
                    args.Add(refId, new List<ProposedOutVariable>{proposedOutVar});
                else
                    proposedOutVariables.Add(proposedOutVar);
            }


            // The payload is given the full path of project.json in the project folder, not the
            // folder itself.
            var projectPath = Path.Combine(_projectWrapper.GetProjectPath(), "project.json");

            var payload = await _configureActivityService.CreateConfigureActivityPayload(activityBuilder, activityToBeConfigured, projectPath, args);
            
            var request = new ConfigureActivityRequest()
            {
                WorkflowName = workflowFilePath.MakeRelative(_projectWrapper.GetProjectPath()),
                Workflow = payload.Workflow,
                ActivityTypeDefinition = payload.ActivityTypeDefinition,
                AdditionalTypeDefinitions = payload.AdditionalTypeDefinitions,
                TargetFramework = _projectWrapper.GetTargetFramework().ToString()
            };

            ConfigureActivityResponse response = null;
            var configureTask = Task.Run(async () =>
            {
                response = await _autopilotClient.RequestAsync<ConfigureActivityRequest, ConfigureActivityResponse>(
                        request,
                        AutopilotClientConstants.DefaultRequestTimeout,
                        CancellationToken.None);
            });
            // Only 5000 ms is allowed here, whatever DefaultRequestTimeout the client uses. On
            // timeout the request is not cancelled, because it runs with CancellationToken.None,
            // and any later response is ignored.
            var delayTask = Task.Delay(5000);
            if (await Task.WhenAny(configureTask, delayTask) != configureTask)
            {
                Trace.TraceWarning($"Automatic configuration for activity {activityToBeConfigured.GetType().FullName} failed. Timeout occurred.");
                return AutoConfigureActivityResult.CreateFailure();
            }

            // Identical YAML means the model changed nothing, so this is reported as a failure
            // rather than a success.
            if (response!.ActivityLmYaml == payload.CurrentActivityYaml)
            {
                Trace.TraceWarning($"The configured activity is the same as the original one. Activity:{activityToBeConfigured.GetType().FullName}.");

                return AutoConfigureActivityResult.CreateFailure();
            }

            // Any expression language other than CSharp is mapped to VISUAL_BASIC.
            var lmExpressionLanguage = _projectWrapper.GetExpressionLanguage() == UiPath.Project.ExpressionLanguage.CSharp
                ? AutopilotExpressionLanguage.CSHARP 
                : AutopilotExpressionLanguage.VISUAL_BASIC;
            // Passes the namespaces imported by the workflow so that expressions in the returned
            // YAML can be resolved.
            var namespaces = TextExpression.GetNamespacesForImplementation(activityBuilder);
            var configureResult = await _configureActivityService.ConfigureActivity(
                activityToBeConfigured, 
                response.ActivityLmYaml,
                inScopeVariablesAndArguments.ToDictionary(),
                namespaces,
                lmExpressionLanguage,
                expression => CreateProposedOutVarsFromExpression(expression, proposedOutputs));

            // Variables are added before the type check below, so they stay in the workflow even
            // when that check fails.
            if (configureResult.NewVariables is { Count: > 0 })
                AddNewVariables(activityModelItem, configureResult.NewVariables);
            
            if (!IsConfiguredActivitySameAsOriginal(activityToBeConfigured.GetType(), configureResult.Activity.GetType()))
            {
                Trace.TraceWarning($"Configure activity failed. The configured activity type is different from the original activity type. Original type:{activityToBeConfigured.GetType().FullName}. Configured type:{configureResult.Activity.GetType().FullName}");
                return AutoConfigureActivityResult.CreateFailure();
            }

            // The second argument is true only when the service returned a different instance from
            // the one it was given, compared by reference.
            return AutoConfigureActivityResult.CreateSuccess(configureResult.Activity, activityToBeConfigured != configureResult.Activity);
        }
        catch (Exception e)
        {
            Trace.TraceError($"Configure activity {activityToBeConfigured.GetType().FullName} failed. {e}");
            return AutoConfigureActivityResult.CreateFailure();
        }
    }

    /// <summary>
    /// Collects the identifiers in a C# expression that match pending placeholder outputs and
    /// returns them as a name-to-type map. For example, if "total + count" is parsed and only
    /// "total" is a placeholder, the result is {total: its UnderlyingType}. An empty expression or
    /// no pending placeholders gives an empty map.
    /// </summary>
    private async ValueTask<IDictionary<string, Type>> CreateProposedOutVarsFromExpression(string expression, Dictionary<string, ActivityOutputInfo> proposedOutputs)
    {
        var proposedOutVars = new Dictionary<string, Type>();
        if (proposedOutputs.Count == 0 || string.IsNullOrEmpty(expression)) return proposedOutVars;

        var variablesToCreate = new List<(string variableName, ActivityOutputInfo outputInfo)>();
        var identifiers = await ExpressionsUtils.GetIdentifiersInCSharpExpression(expression);
        foreach (var identifier in identifiers)
        {
            // Remove both finds the placeholder and takes it out of the shared dictionary, so the
            // same name is never processed again.
            if (proposedOutputs.Remove(identifier, out var outputInfo))
            {
                variablesToCreate.Add((identifier, outputInfo));
            }
        }

        foreach (var (variableName, outputInfo) in variablesToCreate)
        {
            // Creates the variable in the designer only if an output service exists. The name and
            // type are reported either way.
            _activitiesWithOutputService.Value?.CreateVariable(outputInfo, variableName);
            proposedOutVars.Add(variableName, outputInfo.UnderlyingType);
        }
        return proposedOutVars;
    }

    private static bool IsConfiguredActivitySameAsOriginal(Type originalActivityType, Type configuredActivityType)
    {
        // Normally, activities are not generic, but some of our activities are (like GetCredentialV310[T]).
        // By checking the type definition, we can see that the underlying activity is the same:
        // GetCredentialV310[System.Net.NetworkCredential]: UiPath.Credentials.Activities.GetCredentialV310`1[System.Net.NetworkCredential]
        // GetCredentialV310[System.Security.SecureString]: UiPath.Credentials.Activities.GetCredentialV310`1[System.Security.SecureString]
        if (originalActivityType.IsGenericType)
        {
            // A generic original can never match a non-generic configured type.
            if (!configuredActivityType.IsGenericType)
                return false;
                
            var originalActivityGenericType = originalActivityType.GetGenericTypeDefinition();
            var configuredActivityGenericType = configuredActivityType.GetGenericTypeDefinition();
            return originalActivityGenericType == configuredActivityGenericType;
        }

        // For non-generic types an exact type match is required; a subclass or base type counts as
        // different.
        return originalActivityType == configuredActivityType;
    }

    private static void AddNewVariables(ModelItem? activityModelItem, IDictionary<string, Type> newVariables)
    {
        // New variables go into the variable collection of the root model item, not into the scope
        // of the activity.
        var variableCollection = activityModelItem?.GetRootModelItem()?.GetVariableCollection();
        if (variableCollection == null) return;
        
        using (var editingScope = variableCollection.BeginEdit())
        {
            foreach (var variable in newVariables)
            {
                // Names that already exist are skipped, so a variable of the same name is never
                // duplicated and its type is not changed.
                var existingVariable = variableCollection.FirstOrDefault(x => ((Variable)x.GetCurrentValue()).Name == variable.Key);
                if (existingVariable == null)
                    variableCollection.Add(Variable.Create(variable.Key, variable.Value, VariableModifiers.None));
            }

            // Commits the additions made inside this editing scope together.
            editingScope.Complete();
        }
    }

    /// <summary>
    /// The feature flag name this service reports.
    /// </summary>
    public override string FeatureFlag => "EnableConfigureActivity";
}
