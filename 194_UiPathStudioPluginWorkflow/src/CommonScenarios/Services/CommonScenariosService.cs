/*
 * Finds the common scenarios that apply at a point in a workflow and wraps each match as a
 * scenario instance. A caller either passes a context trace directly, or passes a sequence
 * container and insert index; the second form builds a trace for the activity before the insert
 * point and tags it with the workspace language. Arguments from all trace frames are flattened
 * into one ordered array. Each scenario definition compatible with the project's packages is then
 * matched repeatedly against the arguments not yet used, giving one instance per match. The
 * compatible set is computed once and cached for the life of the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using System.Diagnostics;
using Activity = System.Activities.Activity;
using System.Activities;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CommonScenarios;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using System.Text;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Services
{
    internal class CommonScenariosService : ICommonScenariosService
    {
        /// <summary>
        /// Metadata key under which the workspace language is written into the repository of each
        /// matched-arguments object that supports one.
        /// </summary>
        public const string WorkspaceLanguageKey = "WorkspaceLanguage";

        private readonly IExpressionService _expressionService;
        private readonly IContextTraceService _contextTraceService;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IWorkspaceService _workspaceService;
        /// <summary>
        /// Filled on the first call to GetCompatibleScenarios and never cleared, so project
        /// dependency changes after that call do not affect which definitions are matched.
        /// </summary>
        private ScenarioDefinition[] _compatibleScenarios;

        public CommonScenariosService(
            IExpressionService expressionService, 
            IContextTraceService contextTraceService, 
            IProjectWrapper projectWrapper,
            IWorkspaceService workspaceService)
        {
            _expressionService = expressionService;
            _contextTraceService = contextTraceService;
            _projectWrapper = projectWrapper;
            _workspaceService = workspaceService;
        }

        /// <summary>
        /// A null trace gives an empty list. When metadata is given, it is copied into every match
        /// that exposes a repository.
        /// </summary>
        public IReadOnlyList<IScenarioInstance> GetContextScenarios(ContextTrace contextTrace, IEnumerable<KeyValuePair<string, string>> metadata = null)
        {
            var scenarios = new List<IScenarioInstance>();
            if (contextTrace == null)
            {
                return scenarios;
            }

            // The order of this array matters: an argument's position becomes the instance weight,
            // so arguments from earlier frames rank ahead of later ones.
            var argumentList = contextTrace.Frames
                    .SelectMany(cf => cf.Arguments.Select(cfa => new ScenarioArgument(cf.Owner, cfa)))
                    .ToArray();

            foreach(var sd in GetCompatibleScenarios())
            {
                scenarios.AddRange(GetScenarioInstances(sd, argumentList, metadata));
            }

            return scenarios;
        }

        /// <summary>
        /// Only a Sequence or business sequence container gets a real context. A null or other
        /// container gets the scenarios for an empty trace, which offers no arguments, and no
        /// metadata.
        /// </summary>
        public IEnumerable<IScenarioInstance> GetContextScenarios(ModelItem locationContainer, int locationInsertIndex, ModelTreeManager modelTreeManager)
        {
            if (locationContainer != null &&
                (locationContainer.ItemType == typeof(Sequence) || locationContainer.ItemType == BusinessProjectConstants.GetBusinessSequenceType()))
            {
                // The context is the item just before the insert point. Inserting at index 3 uses
                // item 2, while index 0 gives -1 and an index past the end is out of range; both
                // fall back to the container itself.
                var contextActivityIndex = locationInsertIndex - 1;
                var seqActivities = locationContainer.Properties["Activities"].Value as ModelItemCollection;
                var ctx = contextActivityIndex < seqActivities.Count && contextActivityIndex >= 0
                    ? seqActivities[contextActivityIndex]
                    : locationContainer;
                // If the chosen model item's current value is not an Activity, no scenarios are
                // returned.
                var contextActivity = ctx?.GetCurrentValue() as Activity;
                if (contextActivity != null)
                {
                    var contextTrace = _contextTraceService.GetContextTrace(contextActivity, modelTreeManager);
                    if (contextTrace == null)
                    {
                        return Enumerable.Empty<IScenarioInstance>();
                    }

                    var metadata = new[] { new KeyValuePair<string, string>(WorkspaceLanguageKey, _workspaceService.GetWorkspaceLanguage()) };
                    return GetContextScenarios(contextTrace, metadata);
                }

                return Enumerable.Empty<IScenarioInstance>();
            }

            return GetContextScenarios(new ContextTrace(Enumerable.Empty<ContextFrame>()));
        }

        /// <summary>
        /// Produces "DisplayName: name1,name2" for each owning activity, with groups appended back
        /// to back and no separator. Arguments whose owner is null are left out.
        /// </summary>
        public string GetScenarioArgumentsDescription(MatchedArguments args)
        {
            var groups = from arg in args.Arguments
                         group arg.Argument by arg.Owner into g
                         where g.Key is not null
                         select g;

            var builder = new StringBuilder();
            foreach (var group in groups)
            {
                builder.Append($"{group.Key.Properties["DisplayName"]?.ComputedValue}: {string.Join(",", group.Select(g => g.ArgumentName).ToArray())}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// The weight is the lowest position of any matched argument in the trace array. Matches at
        /// positions 4 and 1 give weight 1. If any matched argument is absent, Min returns -1,
        /// which is mapped to int.MaxValue. Callers pass only non-empty sets, since Min throws on
        /// an empty sequence.
        /// </summary>
        private int GetArgumentsWeight(ScenarioArgument[] contextTraceArguments, IEnumerable<ScenarioArgument> scenarioArguments)
        {
            var weight = scenarioArguments.Min(a => Array.IndexOf(contextTraceArguments, a));

            return weight == -1 ? int.MaxValue : weight;
        }

        /// <summary>
        /// Runs lazily. Each pass offers only the arguments not consumed by earlier matches, so one
        /// definition can yield several instances over disjoint arguments.
        /// </summary>
        private IEnumerable<IScenarioInstance> GetScenarioInstances(
            ScenarioDefinition scenariosDefinition,
            ScenarioArgument[] contextTraceArguments,
            IEnumerable<KeyValuePair<string, string>> metadata = null)
        {
            var matchedArguments = new List<ScenarioArgument>();
            var scenarioHasMatchedArguments = true;
            MatchedArguments lastMatchedArguments = null;
            while (scenarioHasMatchedArguments)
            {
                var scenarioMatchedArguments = scenariosDefinition.FindMatchingArguments(contextTraceArguments.Except(matchedArguments));

                // The loop stops when the definition returns null, returns no arguments, or
                // returns a result equal under != to the previous one. The last case keeps a
                // definition that keeps returning the same object from looping forever.
                scenarioHasMatchedArguments = lastMatchedArguments != scenarioMatchedArguments && scenarioMatchedArguments?.Arguments?.Any() == true;
                lastMatchedArguments = scenarioMatchedArguments;
                if (scenarioHasMatchedArguments)
                {
                    if (scenarioMatchedArguments is IObjectExtensibility objectExtensibility)
                    {
                        if (metadata?.Any() ?? false)
                        {
                            // An existing repository is reused and must be a Dictionary for this
                            // cast to succeed. Metadata values overwrite entries with the same
                            // key.
                            objectExtensibility.Repository = (Dictionary<string, object>)objectExtensibility.Repository ?? new Dictionary<string, object>();
                            foreach (var entry in metadata)
                            {
                                ((Dictionary<string, object>)objectExtensibility.Repository)[entry.Key] = entry.Value;
                            }
                        }
                    }

                    // The weight is measured against the full trace array, not the shrinking
                    // remainder, so positions stay comparable across instances.
                    yield return new ScenarioInstance(scenariosDefinition, scenarioMatchedArguments, GetArgumentsWeight(contextTraceArguments, scenarioMatchedArguments.Arguments));
                    matchedArguments.AddRange(scenarioMatchedArguments.Arguments);
                }
            }
        }

        /// <summary>
        /// Reads RequiredPackage metadata from the definition's type attributes, in the form
        /// "PackageId=versionRange". A definition with no such tag is compatible. The loop returns
        /// on its first tag, so only that entry decides; a malformed tag, a missing package, or a
        /// version out of range each log a warning and reject the definition.
        /// </summary>
        private bool ScenarioIsCompatible(ScenarioDefinition sd, ProjectPackage[] currentProjectPackages)
        {
            var metadataTags = sd.GetType().GetCustomAttributes(true).OfType<Attribute>();
            foreach(var (_, tag) in metadataTags.GetMetadata("RequiredPackage"))
            {
                // The split must give exactly two tokens. A tag with no '=' or with more than one
                // is treated as the wrong format.
                var tokens = tag?.Split('=');
                if(tokens?.Length == 2)
                {
                    var package = currentProjectPackages.FirstOrDefault(p => p.Id == tokens[0]);
                    if(package != null)
                    {
                        if(package.IsVersionInRange(tokens[1]))
                        {
                            return true;
                        }

                        Trace.TraceWarning($"Scenario \"{sd.Name}\" requires package \"{tag}\" that is incompatible with loaded package {package.Id} {package.Version}.");
                        return false;
                    }

                    Trace.TraceWarning($"Scenario \"{sd.Name}\" requires package \"{tag}\", but this package is missing in the current project configuration.");
                    return false;
                }

                Trace.TraceWarning($"Scenario \"{sd.Name}\" metadata RequiredPackage info \"{tag}\" has wrong format.");
                return false;
            }

            return true;
        }

        private IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ScenarioDefinition> GetCompatibleScenarios()
        {
            if (_compatibleScenarios != null)
            {
                return _compatibleScenarios;
            }

            // Package list of the project at the time of the first call; it is used for every
            // compatibility check behind the cache.
            var dependencies = _projectWrapper.Dependencies.Select(d => d.Package).ToArray();
            _compatibleScenarios = _expressionService.GetScenarioDefinitions().Where(sd => ScenarioIsCompatible(sd, dependencies)).ToArray();

            return _compatibleScenarios;
        }
    }
}
