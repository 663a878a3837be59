/*
 * Turns LM YAML text into workflow activities: the model generator parses the text into a model,
 * and the workflow generator builds activities from that model and the parse errors. Before
 * generation, caller-supplied variables and arguments are merged into the model, overriding the
 * types of same-named entries and appending the rest. It also rebuilds single activities from YAML
 * and lists package dependencies, adding the system activities package when a fallback option is
 * on. Options may be null, and every read of them handles that.
 */
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow
{
    public class LMYamlDeserializer : ILMYamlDeserializer
    {
        private ILMYamlModelGenerator _modelGenerator;
        private IWorkflowGenerator _workflowGenerator;
        private DeserializationOptions _options;

        public LMYamlDeserializer(ILMYamlModelGenerator modelGenerator, IWorkflowGenerator workflowGenerator, DeserializationOptions options = null)
        {
            _modelGenerator = modelGenerator;
            _workflowGenerator = workflowGenerator;
            _options = options;
        }

	    /// <summary>
	    /// Interpolated expressions are always off here, and no workflow generator is needed, so
	    /// this works on a default-created instance.
	    /// </summary>
	    public LMYamlModelDeserializationResult LoadLmYamlFrom(string yamlString) => _modelGenerator.Deserialize(yamlString, false);

        public async Task<ActivityGenerationResult> DeserializeAsync(
	        string yamlString,
	        IEnumerable<LocationReference>? externalVariables = null,
	        IEnumerable<DynamicActivityProperty>? externalArguments = null)
        {
            // Null collections become empty so the merge loops need no null checks.
            externalVariables = externalVariables ?? new List<LocationReference>();
            externalArguments = externalArguments ?? new List<DynamicActivityProperty>();
            // Instances from CreateDefaultDeserializer have no workflow generator and end here.
            if (_workflowGenerator is null)
                throw new System.InvalidOperationException("The workflow generator must be set before deserializating a workflow.");

            var deserializationResult = _modelGenerator.Deserialize(yamlString, _options?.SupportInterpolatedExpression ?? false);

	        // Copying into a new list lets external entries be appended before the list replaces
	        // the model's; matched entries are still the model's own objects and are updated in
	        // place.
	        var xVars = new List<VariableModel>(deserializationResult.Model.Variables);
	        foreach (var externalVar in externalVariables)
	        {
                // Matching is by name and the first match wins; null entries are skipped by the
                // null-conditional.
                var var = xVars.FirstOrDefault(@var => @var?.Name == externalVar.Name);
		        // The external type replaces whatever type the YAML declared for a same-named
		        // variable.
		        var varType = externalVar.Type.GetClosedGenericTypeName();
		        if (var != null)
		        {
			        var.Type = varType;
		        }
		        else
		        {
			        xVars.Add(new VariableModel
			        {
				        Name = externalVar.Name,
				        Type = varType
			        });
		        }
            }

	        deserializationResult.Model.Variables = xVars;

            var xArgs = new List<ArgumentModel>(deserializationResult.Model.Arguments);
	        // Only constructed generic types count; an InArgument<string> property contributes the
	        // closed name of string, its first generic argument, while non-generic property types
	        // are ignored.
	        foreach (var externalArgProp in externalArguments.Where(arg => arg.Type.IsConstructedGenericType))
	        {
                var argType = externalArgProp.Type.GetGenericArguments().First().GetClosedGenericTypeName();
		        var arg = xArgs.FirstOrDefault(arg => arg?.Name == externalArgProp.Name);
		        if (arg != null)
		        {
			        arg.Type = argType;
		        }
		        else
		        {
                    xArgs.Add(new ArgumentModel
			        {
				        Name = externalArgProp.Name,
				        Type = argType
			        });
		        }
            }
	        deserializationResult.Model.Arguments = xArgs;
            // Parse errors are handed on so the generation result can report them with its own.
            var result = await _workflowGenerator.GenerateAsync(deserializationResult.Model, deserializationResult.Errors);
            return result;
        }

        public async Task<ActivityGenerationResult> CreateOrUpdateActivityAsync(Activity activity, string activityYaml, IDictionary<string, System.Type> inScopeVariablesAndArguments, IEnumerable<string> importedNamespaces)
        {
            // The interpolated-expression setting follows the options, as in DeserializeAsync.
            var deserializationResult = _modelGenerator.DeserializeActivity(activityYaml, _options?.SupportInterpolatedExpression ?? false);
            var result = await _workflowGenerator.CreateOrUpdateActivityAsync(activity, deserializationResult, inScopeVariablesAndArguments, importedNamespaces);
            return result;
        }

        public IEnumerable<(string Name, string Version)> GetPackageDependencies(string yamlString)
        {
            var dependencies = _modelGenerator.DeserializeDependencies(yamlString);
            var packages = new List<(string packageName, string version)>();
            foreach (var package in dependencies.Packages)
            {
                // Each package entry is split into a name and version pair.
                packages.Add(WorkflowUtils.ParseDependencyName(package));
            }

            // When fallback activities or triggers are enabled, the system activities package is
            // needed; it is added with version "*" unless a package of exactly that name is
            // already listed.
            if (_options != null && (_options.UseFallbackActivity || _options.UseFallbackTrigger) && !packages.Any(package => package.packageName == "UiPath.System.Activities"))
            {
                packages.Add(("UiPath.System.Activities", "*"));
            }

            return packages;
        }

        /// <summary>
        /// Builds a service registry from the given providers and options and resolves the
        /// deserializer from it; a null assembly container is passed through as is.
        /// </summary>
        public static ILMYamlDeserializer CreateDeserializer(IMetadataReferenceProvider metadataProvider, IActivityFactory activityFactory, DeserializationOptions options, IAssemblyContainer? assemblyContainer = null) => ServiceRegistry.RegisterForDeserializer(metadataProvider, activityFactory, options, assemblyContainer!)
            .GetRequiredService<ILMYamlDeserializer>();

        /// <summary>
        /// Has no workflow generator and no options, so it suits parsing-only calls;
        /// DeserializeAsync throws on such an instance.
        /// </summary>
        public static LMYamlDeserializer CreateDefaultDeserializer() => new(new Yaml.LMYamlModelGenerator(), null);
    }
}
