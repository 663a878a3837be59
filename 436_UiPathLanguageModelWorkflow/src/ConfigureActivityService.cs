using System;
using System.Activities;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.LanguageModel.Workflow.Factories;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.TypeDefinitions;
using UiPath.LanguageModel.Workflow.Visitors;
using UiPath.LanguageModel.Workflow.Yaml;

namespace UiPath.LanguageModel.Workflow
{
    /// <summary>
    /// Configure an existing workflow activity by referring to its already serialized YAML.
    /// </summary>
    public class ConfigureActivityService : IConfigureActivityService
    {
        private readonly IAssemblyContainer _assemblyContainer;
        private readonly IActivityFactory _activityFactory;
        private readonly IAccessProvider _accessProvider;
        private readonly Func<IJitGeneratorService> _jitGeneratorService;

        public ConfigureActivityService(
            IActivityFactory activityFactory,
            Func<IJitGeneratorService> jitGeneratorService,
            IAccessProvider accessProvider,
            IAssemblyContainer assemblyContainer = null)
        {
            _assemblyContainer = assemblyContainer;
            _jitGeneratorService = jitGeneratorService;
            _activityFactory = activityFactory;
            _accessProvider = accessProvider;
        }

        public Task<ConfigureActivityPayload> CreateConfigureActivityPayload(
            ActivityBuilder activityBuilder,
            Activity activityToBeConfigured,
            string projectJsonPath,
            List<Variable> variables = null,
            IDictionary<string, IList<ProposedOutVariable>> activitiesWithProposedOutVars = null,
            Func<Activity, IEnumerable<Activity>> getActivities = null,
            CancellationToken ct = default)
        {
            // Values are truncated to 150 characters and VB expressions are kept as written, which
            // keeps the prompt short.
            var options = new SerializationOptions
            {
                ProjectJsonPath = projectJsonPath,
                ConvertVBExpressions = false,
                Truncate = true,
                TruncateLength = 150,
            };

            return CreateConfigureActivityPayloadInternal(activityBuilder, variables, activityToBeConfigured, options, activitiesWithProposedOutVars, getActivities, ct);
        }

        public Task<ConfigureActivityPayload> CreateConfigureActivityPayload(
            ActivityBuilder activityBuilder,
            Activity activityToBeConfigured,
            string processName,
            IEnumerable<string> packages,
            List<Variable> variables = null,
            IDictionary<string, IList<ProposedOutVariable>> activitiesWithProposedOutVars = null)
        {
            var options = new SerializationOptions
            {
                ProcessName = processName,
                DefaultPackages = packages,
            };

            return CreateConfigureActivityPayloadInternal(activityBuilder, variables, activityToBeConfigured, options, activitiesWithProposedOutVars);
        }

        private async Task<ConfigureActivityPayload> CreateConfigureActivityPayloadInternal(
            ActivityBuilder activityBuilder,
            List<Variable> variables,
            Activity activityToBeConfigured,
            SerializationOptions options,
            IDictionary<string, IList<ProposedOutVariable>> activitiesWithProposedOutVars = null,
            Func<Activity, IEnumerable<Activity>> getActivities = null,
            CancellationToken ct = default)
        {
            // Set here so both public overloads serialize with it off, whatever their own options
            // say.
            options.ReplaceWriteLine = false;

            var inMemoryTypeDefinitionCollector = new InMemoryTypeDefinitionCollector(activityToBeConfigured);
            // The collector always runs; proposed out-variables are added through a composite
            // visitor only when given.
            var visitor = activitiesWithProposedOutVars is not null
                ? new CompositeActivityModelVisitor(inMemoryTypeDefinitionCollector, new ProposedOutArgumentsVariablesVisitor(activitiesWithProposedOutVars))
                : inMemoryTypeDefinitionCollector as IActivityModelVisitor;

            var serializer = SerializationFactory.CreateSerializer(_assemblyContainer, visitor, options);
            var yaml = (await serializer.SerializeAsModelAsync(
                    activityBuilder,
                    getTypesFromVariables: false,
                    getActivities: getActivities,
                    getVariables: variables is not null ? () => variables : null,
                    ct: ct))
                .ToString();

            // These values are filled by the collector during serialization, so they must be read
            // only after it completes.
            var activityDef = inMemoryTypeDefinitionCollector.ActivityTypeDefinition;
            var additionalDef = inMemoryTypeDefinitionCollector.AdditionalTypeDefinitions;
            var currentActivity = inMemoryTypeDefinitionCollector.CurrentActivity;
            // Clears the nested activity reference so the activity's own YAML does not repeat it.
            currentActivity.CurrentActivity = default;
            var currentActivityYaml = LMYamlModelSerializer.CreateYamlSerializer().Serialize(currentActivity);

            return new ConfigureActivityPayload(yaml, activityDef, additionalDef, currentActivityYaml);
        }

        public async Task<ActivityModel> ConfigureActivity(
            string activityYaml,
            IDictionary<string, System.Type> inScopeVariablesAndArguments,
            IEnumerable<string> importedNamespaces,
            AutopilotExpressionLanguage expressionLanguage,
            string organizationId,
            string tenantId)
        {
            // Activities are serialized through reflection and might not contain all legacy serialization properties. Before deserializing activity we need to:
            // 1. Avoid deserializing the urn for dynamic activities, as it would trigger a JIT compilation and slow down the process.
            // 2. Set the expression language, as it is not serialized in the activity properties.
            // 3. Since AutopilotExpressionLanguage is not serialized, we make an educated guess about the convert C# Expressions flag, by setting it to true only for VB.
            // 4. Don't use the fallback activity, as it would hide errors in the activity properties.
            // 5. Do not create missing output variables. These are passed to the configure call already and should not be recreated.
            var deserializationOptions = new DeserializationOptions
            {
                DeserializeAsDynamicActivity = false,
                ExpressionLanguage = expressionLanguage,
                ConvertCSharpExpressions = expressionLanguage == AutopilotExpressionLanguage.VisualBasic,
                UseFallbackActivity = false,
                CreateMissingOutputVariables = false,
                // clear expressions with misplaced references to variables in iterative configurations
                ClearInvalidExpressions = true,
            };
            // A new deserializer, with a fresh JIT generator, is built on every call.
            var serializer = SerializationFactory.CreateDeserializer(_activityFactory, _jitGeneratorService(), _accessProvider, organizationId, tenantId, deserializationOptions, _assemblyContainer);
            var result = await serializer.DeserializeActivityAsync(activityYaml, inScopeVariablesAndArguments, importedNamespaces);
            return result.Model;
        }

    }
}
