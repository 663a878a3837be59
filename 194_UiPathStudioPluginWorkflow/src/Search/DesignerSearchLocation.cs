/*
 * Answers search queries against open workflow designers and acts on the results the user picks.
 * For each designer it walks the activities depth-first and fuzzy-matches the search string
 * against activity titles or type names, variable names and defaults, writable browsable property
 * values and annotations. It then matches workflow arguments, imports and context-dependent common
 * scenarios, and raises ResultsReceived once per designer with an array of results. FocusResult
 * later picks a highlight or focus action from the result-id subtype, and ExecuteResult applies a
 * chosen scenario. Scenario results are built once and cached in _scenarios until ClearState
 * resets them, so ExecuteResult resolves ids against the list the latest scenario search produced.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using ReflectionMagic;
using UiPath.Studio.App.Search;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// Besides searching, the class holds one piece of mutable state, the scenario cache, which
    /// IStatefulService's ClearState resets.
    /// </summary>
    class DesignerSearchLocation : MarshalByRefServiceBase, IDesignerSearchLocation, IStatefulService
    {
        /// <summary>
        /// Raised once per searched designer with that designer's results fully materialized, so
        /// one search call can deliver several batches.
        /// </summary>
        public event EventHandler<SearchResult[]> ResultsReceived;
        /// <summary>
        /// Source identifier stamped on every SearchResult built here and passed as the source when
        /// fuzzy-matching scenarios.
        /// </summary>
        const string Id = "DesignerSearchLocation";
        readonly IDesignerRepository _designerRepository;
        readonly ICommonScenariosService _commonScenarioService;
        readonly IContextTraceService _contextTraceService;
        readonly IAnalyticsProvider _analyticsProvider;
        /// <summary>
        /// Cache filled lazily by GetScenarioSearchResults; its result ids are sequential counters
        /// ("0", "1", ...), so an id from one build means nothing after ClearState and a rebuild.
        /// </summary>
        IEnumerable<ScenarioInstanceSearchResult> _scenarios;
        /// <summary>
        /// Names excluded from property search even when the property is browsable and writable.
        /// </summary>
        readonly List<string> customNonBrowsableProperties = new List<string>() { "DisplayName", "Private" };
        public DesignerSearchLocation(IDesignerRepository designerRepository, Func<ICommonScenariosService> commonScenariosServiceFactory, Func<IContextTraceService> contextTraceServiceFactory, IAnalyticsProvider analyticsProvider)
        {

            _designerRepository = designerRepository;
            _analyticsProvider = analyticsProvider;
            // Both factories run once, here; GetDesignerResults skips scenario search entirely
            // when either produced null.
            _commonScenarioService = commonScenariosServiceFactory();
            _contextTraceService = contextTraceServiceFactory();
        }

        /// <summary>
        /// Only common-scenario result ids are executable; every other id type, or an id not found
        /// in the cached scenarios, completes with false.
        /// </summary>
        public AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, Shared.Search.ActivitySearchContext searchContext)
        {
            return new AppDomainAwaitable<bool>(ct =>
            {
                if (searchResultId is DesignerCommonScenarioSearchResultId resultId)
                {
                    var designer = _designerRepository.GetDesigner(resultId.WorkflowId);
                    // The lookup runs against _scenarios, so it depends on a scenario search
                    // having populated the cache for this session.
                    var scenarioId = SearchResultHelpers.GetResultById(resultId.Id, _scenarios);
                    if (scenarioId is ScenarioInstanceSearchResult scenarioResult)
                    {
                        ExecuteScenario(scenarioResult.ScenarioInstance, designer, searchContext?.Location);
                        return Task.FromResult(true);
                    }
                }

                return Task.FromResult(false);
            });
        }

        /// <summary>
        /// Records analytics, applies the scenario, saves its bindings against the designer's model
        /// tree, and only then inserts whatever Activity instances the application produced at the
        /// given location.
        /// </summary>
        void ExecuteScenario(IScenarioInstance scenario, IWorkflowDesigner designer, ActivityLocation location)
        {
            _analyticsProvider.TrackAction("CommandPalette_UsedScenario", scenario.Name);
            ScenarioResult appliedScenario = scenario.Apply();

            _contextTraceService.SaveBindings(scenario, designer.GetService<ModelTreeManager>());

            // A null result, null activity list or empty list all skip insertion; OfType drops any
            // produced item that is not an Activity.
            if (appliedScenario?.NewActivities?.Any() == true)
            {
                designer.InsertActivities(appliedScenario.NewActivities.OfType<Activity>(), location);
            }
        }

        /// <summary>
        /// Dispatches on the runtime id subtype; any id that matches none of the specific subtypes
        /// is treated as a workflow argument, which is the plain DesignerLocalizedSearchResultId
        /// that GetArguments produces. Completes with true even if nothing was found to focus.
        /// </summary>
        public AppDomainAwaitable<bool> FocusResult(DesignerLocalizedSearchResultId searchResultId)
        {
            return new AppDomainAwaitable<bool>(ct =>
            {
                var designer = _designerRepository.GetDesigner(searchResultId.WorkflowId);
                // The activity list is collected up front for every branch, including the import
                // and argument branches that do not use it.
                var activities = designer.GetAllActivities();
                if (searchResultId is DesignerPropertySearchResultId propertyId)
                {
                    FocusProperty(propertyId.Id, designer, activities, propertyId.IdRef);
                }
                else if (searchResultId is DesignerVariableSearchResultId variableId)
                {
                    FocusVariable(searchResultId.Id, designer, activities, variableId.IdRef);
                }
                else if (searchResultId is DesignerImportSearchResultId importId)
                {
                    FocusImport(importId.Id, designer);
                }
                else if (searchResultId is DesignerActivitySearchResultId activityId)
                {
                    FocusActivity(activityId.IdRef, activities);
                }
                else
                {
                    FocusArgument(searchResultId.Id, designer);
                }

                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Finds the first activity whose IdRef equals the one stored in the result id and focuses
        /// it; an unmatched IdRef is silently ignored.
        /// </summary>
        void FocusActivity(string idRef, IEnumerable<ModelItem> activities)
        {
            var activity = activities.FirstOrDefault(a => WorkflowViewState.GetIdRef(a.GetCurrentValue()) == idRef);

            if (activity == null)
            {
                return;
            }

            activity.Focus();
        }

        void FocusImport(string importName, IWorkflowDesigner designer)
        {
            designer.GetService<IDesignerHighlightingService>().HighlightActivity(new ActivityHighlight { Item = new WorfklowSelectableItem { Name = importName, Type = WorfklowItemType.Import } });
        }

        /// <summary>
        /// Variables are scoped by their owning activity, so the activity is located by IdRef first
        /// and the variable is then matched by name inside its collection; a missing activity,
        /// collection or variable means no highlight.
        /// </summary>
        static void FocusVariable(string variableName, IWorkflowDesigner designer, IEnumerable<ModelItem> activities, string idRef)
        {
            var activity = activities.FirstOrDefault(a => WorkflowViewState.GetIdRef(a.GetCurrentValue()) == idRef);
            var variable = activity?.GetVariableCollection()?.FirstOrDefault(v => ((Variable)v.GetCurrentValue()).Name == variableName);
            if (variable != null)
            {
                designer.GetService<IDesignerHighlightingService>().HighlightVariable(variable);
            }
        }

        /// <summary>
        /// The property path is the comma-joined chain built by GetPropertyPath, letting the
        /// highlighting service reach nested expandable properties.
        /// </summary>
        void FocusProperty(string propertyPath,IWorkflowDesigner designer, IEnumerable<ModelItem> activities, string idRef)
        {
            var activity = activities.FirstOrDefault(a => WorkflowViewState.GetIdRef(a.GetCurrentValue()) == idRef);            
            if (activity != null)
            {
                designer.GetService<IDesignerHighlightingService>().HighlightProperty(activity,propertyPath);
            }
        }

        /// <summary>
        /// Arguments belong to the workflow rather than to an activity, so they are highlighted by
        /// name alone.
        /// </summary>
        static void FocusArgument(string argumentName, IWorkflowDesigner designer)
        {
            designer.GetService<IDesignerHighlightingService>().HighlightActivity(new ActivityHighlight { Item = new WorfklowSelectableItem { Name = argumentName, Type = WorfklowItemType.WorkflowArgument } });
        }

        /// <summary>
        /// Searches only the named designer and raises a single ResultsReceived batch.
        /// </summary>
        public AppDomainAwaitable<bool> GetActiveDesignerSearchResults(SearchParameters searchParameters, string activeWorkflowId, string projectRootPath)
        {
            return new AppDomainAwaitable<bool>(_ =>
            {
                var designer = _designerRepository.GetDesigner(activeWorkflowId);
                var resultsStream = GetDesignerResults(searchParameters, designer, projectRootPath);
                ResultsReceived.SafeInvoke(null, resultsStream.ToArray());
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Cancellation is checked only between workflows, so a designer whose search has started
        /// is finished and its batch still raised.
        /// </summary>
        public AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters, string[] workflowIds, string projectRootPath)
        {
            return new AppDomainAwaitable<bool>(ct =>
            {
                foreach (var workflowId in workflowIds)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    var designer = _designerRepository.GetDesigner(workflowId);
                    var resultsStream = GetDesignerResults(searchParameters, designer, projectRootPath);
                    // ToArray drives the lazy GetDesignerResults iterator, so all matching for
                    // this designer happens here, before the event fires.
                    ResultsReceived.SafeInvoke(null, resultsStream.ToArray());
                }

                return Task.FromResult(true);
            });
        }
        /// <summary>
        /// Materializes the depth-first walk from the model root, keeping only items accepted by
        /// the shared activity predicate.
        /// </summary>
        List<ModelItem> GetAllActivities(IModelService modelService)
        {
            return modelService.Root.GetActivitiesDFS(m => ModelServiceExtensions.AllActivitiesPredicate(m.ItemType)).ToList();
        }

        /// <summary>
        /// Iterator method, so nothing runs until it is enumerated. Yield order per designer: for
        /// each activity its title match, variable name and default matches, and annotation match;
        /// then arguments; then the buffered property matches; then imports; then scenarios.
        /// </summary>
        internal IEnumerable<SearchResult> GetDesignerResults(SearchParameters searchParameters, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var searchTags = searchParameters.SearchTags;

            // Property matches are collected here rather than yielded, so they appear after
            // arguments instead of interleaved with their activities.
            var properties = new List<SearchResult>();
            if (searchTags.ShouldSearch("DesignerActivity", "Variable", "Property", "Annotation"))
            {
                // IdRefs are refreshed before any are read into result ids, which the Focus
                // methods later compare against.
                designerWrapper.UpdateIdRefs();
                var activities = GetAllActivities(designerWrapper.GetService<IModelService>());
                foreach (var activity in activities)
                {
                    if (searchTags.ShouldSearch("DesignerActivity"))
                    {
                        var idRef = WorkflowViewState.GetIdRef(activity.GetCurrentValue());
                        var result = GetDesignerActivity(searchParameters, activity, designerWrapper, projectRootPath, idRef);

                        if (result != null)
                        {
                            yield return result;
                        }
                    }

                    if (searchTags.ShouldSearch("Variable"))
                    {
                        // Each variable can yield two results, one for a name match and one for a
                        // default-value match.
                        var variables = activity.GetVariableCollection();
                        if (variables != null && variables.Any())
                        {
                            foreach (var variable in variables)
                            {
                                var variableSearchResult = GetVariableName(searchParameters, activity, variable, designerWrapper, projectRootPath);

                                if (variableSearchResult != null)
                                {
                                    yield return variableSearchResult;
                                }

                                var variableValueSearchResult = GetVariableDefaultValue(searchParameters, activity, variable, designerWrapper, projectRootPath);

                                if (variableValueSearchResult != null)
                                {
                                    yield return variableValueSearchResult;
                                }
                            }
                        }
                    }

                    if (searchTags.ShouldSearch("Property"))
                    {
                        var modelProperties = GetAllBrowsableProperties(activity);
                        
                        if (modelProperties != null && modelProperties.Any())
                        {
                            foreach (var (modelProperty, propertyPath) in modelProperties)
                            {
                                var result = GetProperty(searchParameters, activity, modelProperty, propertyPath, designerWrapper, projectRootPath);

                                if (result != null)
                                {
                                    properties.Add(result);
                                }
                            }
                        }
                    }

                    if (searchTags.ShouldSearch("Annotation"))
                    {
                        var result = GetAnnotation(searchParameters, activity, designerWrapper, projectRootPath);

                        if (result != null)
                        {
                            yield return result;
                        }
                    }
                }
            }

            // An empty tag set or any argument tag enables this block; the per-argument kind
            // filter is applied again inside GetArguments.
            if (!searchTags.Any() || searchTags.Intersect(new string[] { "InArgument", "OutArgument", "InOutArgument", "PropertyArgument" }).Any())
            {
                var result = GetArguments(searchParameters, designerWrapper, projectRootPath);
                if(result.Any())
                {
                    foreach(var item in result)
                    {
                        yield return item;
                    }
                }
            }
            foreach (var property in properties)
            {
                yield return property;
            }

            if (searchTags.ShouldSearch("Import"))
            {
                var result = GetImports(searchParameters, designerWrapper, projectRootPath);
                if (result.Any())
                {
                    foreach (var item in result)
                    {
                        yield return item;
                    }
                }
            }

            // Scenarios are fuzzy-matched as a whole list under the "CommonScenario" tag; the
            // search context is read as an ActivityLocation and is null when it is any other type.
            if (searchTags.ShouldSearch("CommonScenario") && _commonScenarioService != null && _contextTraceService != null)
            {
                foreach (var scenario in SearchResultHelpers.GetFuzzyMatches(searchParameters.SearchString, searchParameters.SearchOptions, new[] { "CommonScenario" }, Id,
                    GetScenarioSearchResults(designerWrapper, searchParameters.SearchResultContext as ActivityLocation)))
                {
                    yield return scenario;
                }
            }
        }

        /// <summary>
        /// Top-level properties use their bare name; nested ones extend the parent path with a
        /// comma and the child name, which FocusProperty hands to the highlighting service.
        /// </summary>
        string GetPropertyPath(ModelProperty property, string propertyPath)
        {
            if (!string.IsNullOrEmpty(propertyPath))
            {
                return propertyPath.AddExtension($",{property.Name}");
            }
            else
            {
                return property.Name;
            }
        }

        /// <summary>
        /// Collects writable browsable properties, not in the excluded list, with their paths, the
        /// parent always before its children. It recurses into a property's value only when that
        /// value is non-null and its TypeConverter attribute names a type that Type.GetType can
        /// resolve and that is related to ExpandableObjectConverter.
        /// </summary>
        IEnumerable<(ModelProperty, string)> GetAllBrowsableProperties(ModelItem modelItem, List<ModelItem> visited = null, string propertyPath = null)
        {
            var result = new List<(ModelProperty, string)>();
            foreach (var model in modelItem.Properties)
            {
                if (model.IsBrowsable &&
                    !(model.IsReadOnly) &&
                    !customNonBrowsableProperties.Contains(model.Name))
                {
                    var path = GetPropertyPath(model, propertyPath);
                    result.Add((model, path));
                    var converter = model.Attributes.OfType<TypeConverterAttribute>().FirstOrDefault();
                    if (converter != null)
                    {
                        // Type.GetType returns null when the converter type name cannot be
                        // resolved, which simply stops recursion for that property.
                        var type = Type.GetType(converter.ConverterTypeName);
                        if(model.Value != null && type != null)
                        {
                            if (type.IsAssignableFrom(typeof(ExpandableObjectConverter)) || type.IsSubclassOf(typeof(ExpandableObjectConverter)))
                            {
                                result.AddRange(GetAllBrowsableProperties(model.Value, visited, path));
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the child entries of a scenario group, labelled by the service's description of
        /// each scenario's matched arguments with an empty description, reusing the same counter
        /// ids as keys.
        /// </summary>
        IEnumerable<ScenarioInstanceSearchResult> GetScenarioGroupResults(IEnumerable<KeyValuePair<string, IScenarioInstance>> scenarios, string workflowId)
        {
            foreach (var scenario in scenarios)
            {
                yield return new ScenarioInstanceSearchResult(scenario.Value,
                        new DesignerCommonScenarioSearchResultId { Id = scenario.Key, WorkflowId = workflowId },
                        _commonScenarioService.GetScenarioArgumentsDescription(scenario.Value.MatchedArguments), "", 
                        new[] {"CommonScenario"}, Id, null);
            }
        }

        /// <summary>
        /// The context is the container named by the location's IdRef, or the designer's current
        /// selection when that yields null, with insert index 0 when no location is given. Because
        /// of the cache, the location and selection only matter on the first call after ClearState.
        /// </summary>
        IEnumerable<ScenarioInstanceSearchResult> GetScenarioSearchResults(IWorkflowDesigner designer, ActivityLocation location)
        {
            if (_scenarios == null)
            {
                int scenarioId = 0;
                // Keys are assigned in the order the service returns scenarios, e.g. three
                // scenarios become "0", "1" and "2".
                var scenarios = _commonScenarioService
                    .GetContextScenarios(designer.GetModelItemByIdRef(location?.ContainerIdRef) ?? designer.GetSelectedModelItem(), 
                        location?.InsertIndex ?? 0, designer.GetService<ModelTreeManager>())
                    .ToDictionary(s => scenarioId++.ToString());

                var searchResults = new List<ScenarioInstanceSearchResult>();

                // Groups are ordered by the weight of their first member. With A and B sharing a
                // group key and C alone, the results are "0" (A) with children "0" and "1", and
                // "2" (C) with no children.
                foreach (var scenarioGroup in scenarios.GroupBy(kvp => kvp.Value.GroupKey).OrderBy(s => s.First().Value.Weight))
                {
                    var grouping = scenarioGroup.First();
                    searchResults.Add(
                        new ScenarioInstanceSearchResult(grouping.Value,
                            new DesignerCommonScenarioSearchResultId { Id = grouping.Key, WorkflowId = designer.UniqueId },
                            grouping.Value.Name, grouping.Value.Description, new[] { "CommonScenario" }, Id,
                            scenarioGroup.Count() <= 1 ? null : GetScenarioGroupResults(scenarioGroup, designer.UniqueId).ToArray())
                    );
                }

                _scenarios = searchResults;
            }

            return _scenarios;
        }

        /// <summary>
        /// A null display name yields no result; an empty one falls back to the type name. The
        /// title is matched as typed, the type name against the search string with whitespace
        /// removed, so "Invoke Method" can match InvokeMethod.
        /// </summary>
        SearchResult GetDesignerActivity(SearchParameters searchParameters, ModelItem activity, IWorkflowDesigner designerWrapper, string projectRootPath, string idRef)
        {
            var activityTitle = activity.GetDisplayName();
            var activityTypeName = GetActivityItemTypeName(activity);

            if (activityTitle == null)
            {
                return null;
            }
            if (activityTitle == string.Empty)
            {
                activityTitle = activityTypeName;
            }

            // Short-circuit evaluation means the weight comes from whichever comparison matched
            // first.
            if (FuzzySearch.IsFuzzyEqual(activityTitle, searchParameters.SearchString, out double weight, searchParameters.SearchOptions) ||
                FuzzySearch.IsFuzzyEqual(activityTypeName, searchParameters.SearchString.StripWhitespaces(), out weight, searchParameters.SearchOptions))
            {
                return new SearchResult(new DesignerActivitySearchResultId
                {
                    Id = activityTitle,
                    FilePath = designerWrapper.FilePath,
                    IdRef = idRef,
                    ActivityTypeName = activityTypeName
                },
                                        activityTitle,
                                        SearchExtensions.GetResultDescriptionFilePath(designerWrapper.FilePath, projectRootPath),
                                        new[] { "DesignerActivity" },
                                        Id, weight);
            }

            return null;
        }

        private string GetActivityItemTypeName(ModelItem modelItem)
        {
            // the editor displays the final state items from the inbuilt FinalState type found in System.Activities.States
            // which is not related to the type found in the Studio.Activities assembly
            if (modelItem.ItemType == typeof(System.Activities.Statements.State))
            {
                // Only final states are reported under the FinalState type name; ordinary states
                // fall through to their own item type name.
                if (modelItem.GetCurrentValue() is System.Activities.Statements.State state && state.IsFinal)
                {
                    return typeof(System.Activities.Core.Presentation.FinalState).Name;
                }
            }

            return modelItem.ItemType.Name;
        }

        /// <summary>
        /// Produces "relative file path &gt; activity display name", or just the path when the
        /// display name is null or whitespace.
        /// </summary>
        string GetDescription(ModelItem model, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var fileNameWithRelative = SearchExtensions.GetResultDescriptionFilePath(designerWrapper.FilePath, projectRootPath);
            var additionalDescription = model.GetDisplayName();
            if (!string.IsNullOrWhiteSpace(additionalDescription))
            {
                return string.Join(" > ", fileNameWithRelative, additionalDescription);
            }

            return fileNameWithRelative;
        }

        IEnumerable<SearchResult> GetImports(SearchParameters searchParameters, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var result = new List<SearchResult>();

            var variableService = designerWrapper.GetService<IAdvancedDocumentVariablesService>();
            var imports = variableService.GetImports();

            if (imports != null && imports.Any())
            {
                foreach (var import in imports)
                {
                    // The import object's Namespace is read through a ReflectionMagic dynamic
                    // wrapper rather than a compile-time type.
                    dynamic dynamicImport = import.GetCurrentValue().AsDynamic();
                    var modelItemNamespace = dynamicImport.Namespace as string;

                    if (FuzzySearch.IsFuzzyEqual(modelItemNamespace, searchParameters.SearchString, out double weight, searchParameters.SearchOptions))
                    {
                        result.Add(new SearchResult(new DesignerImportSearchResultId { FilePath = designerWrapper.FilePath, Id = modelItemNamespace }, modelItemNamespace, SearchExtensions.GetResultDescriptionFilePath(designerWrapper.FilePath, projectRootPath), new[] { "Import" },
                            Id, weight));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An argument can produce up to two results with the same id: one when its name matches
        /// and one when its value expression matches, labelled "name: value". For example, an
        /// argument Count whose expression text is 5, searched for "5", gives "Count: 5".
        /// </summary>
        IEnumerable<SearchResult> GetArguments(SearchParameters searchParameters, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var result = new List<SearchResult>();

            var variableService = designerWrapper.GetService<IAdvancedDocumentVariablesService>();
            var argumentsList = variableService.GetArguments();

            if (argumentsList.Any())
            {
                foreach (var argument in argumentsList)
                {
                    var resultType = GetResultTypeFromModelItem(argument);
                    // The tag filter uses the argument kind derived below, so searching only
                    // "OutArgument" skips in, in-out and property arguments.
                    if (searchParameters.SearchTags.ShouldSearch(resultType))
                    {
                        var dynamicActivityProperty = argument.GetCurrentValue() as DynamicActivityProperty;
                        var name = dynamicActivityProperty.Name;
                        if (name != null)
                        {
                            if (FuzzySearch.IsFuzzyEqual(name, searchParameters.SearchString, out double weight, searchParameters.SearchOptions))
                            {
                                result.Add(new SearchResult(new DesignerLocalizedSearchResultId { FilePath = designerWrapper.FilePath, Id = name }, name,
                                    SearchExtensions.GetResultDescriptionFilePath(designerWrapper.FilePath, projectRootPath), new[] { resultType },
                                    Id, weight));
                            }
                            string value = null;
                            // The value text comes from the expression's ITextExpression text when
                            // it has one, otherwise from the expression's ToString.
                            if ((dynamicActivityProperty.Value as Argument)?.Expression is ActivityWithResult argumentExpression)
                            {
                                value = (argumentExpression as ITextExpression)?.ExpressionText ??
                                        argumentExpression.ToString();
                            }
                            if (!value.IsNullOrEmpty())
                            {
                                if (FuzzySearch.IsFuzzyEqual(value, searchParameters.SearchString, out weight, searchParameters.SearchOptions))
                                {
                                    var nameWithValue = name + ": " + value;
                                    result.Add(new SearchResult(new DesignerLocalizedSearchResultId { FilePath = designerWrapper.FilePath, Id = name }, nameWithValue,
                                        SearchExtensions.GetResultDescriptionFilePath(designerWrapper.FilePath, projectRootPath), new[] { resultType },
                                        Id, weight));
                                }
                            }
                        }

                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Maps InArgument&lt;T&gt; to "InArgument" and OutArgument&lt;T&gt; to "OutArgument", any
        /// other Argument subclass to "InOutArgument", and non-argument or missing types to
        /// "PropertyArgument".
        /// </summary>
        private string GetResultTypeFromModelItem(ModelItem argument)
        {
            var dynamicActivityProperty = argument.GetCurrentValue() as DynamicActivityProperty;
            var type = dynamicActivityProperty?.Type;
            if (type != null && type.IsSubclassOf(typeof(Argument)))
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(InArgument<>))
                {
                    return "InArgument";
                }
                else if (definition == typeof(OutArgument<>))
                {
                    return "OutArgument";
                }
                return "InOutArgument";
            }
            else
            {
                return "PropertyArgument";
            }
        }

        /// <summary>
        /// Matches the variable's default expression text; a variable with no default, or one that
        /// is not a Variable, produces no result. The label has the form "name: default".
        /// </summary>
        SearchResult GetVariableDefaultValue(SearchParameters searchParameters, ModelItem activity, ModelItem variable, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var variableWorkflow = variable.GetCurrentValue() as Variable;
            string defaultValue = variableWorkflow?.Default?.GetExpressionString();

            var weight = 0d;
            if (defaultValue != null && FuzzySearch.IsFuzzyEqual(defaultValue, searchParameters.SearchString, out weight, searchParameters.SearchOptions))
            {
                // The IdRef stored is the owning activity's, which FocusVariable needs to find the
                // variable's scope.
                var idRef = WorkflowViewState.GetIdRef(activity.GetCurrentValue());
                var resultName = variableWorkflow.Name + ": " + defaultValue;

                return new SearchResult(new DesignerVariableSearchResultId { Id = variableWorkflow.Name, FilePath = designerWrapper.FilePath, IdRef = idRef }, resultName, GetDescription(activity, designerWrapper, projectRootPath), new[] { "Variable" },
                    Id, weight);
            }

            return null;
        }

        /// <summary>
        /// Matches the variable name alone; the result id carries the owning activity's IdRef, like
        /// the default-value result.
        /// </summary>
        SearchResult GetVariableName(SearchParameters searchParameters, ModelItem activity, ModelItem variable, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var variableWorkflow = variable.GetCurrentValue() as Variable;
            if (FuzzySearch.IsFuzzyEqual(variableWorkflow.Name, searchParameters.SearchString, out double weight, searchParameters.SearchOptions))
            {
                var idRef = WorkflowViewState.GetIdRef(activity.GetCurrentValue());

                return new SearchResult(new DesignerVariableSearchResultId { Id = variableWorkflow.Name, FilePath = designerWrapper.FilePath, IdRef = idRef }, variableWorkflow.Name, GetDescription(activity, designerWrapper, projectRootPath), new[] { "Variable" },
                    Id, weight);
            }

            return null;
        }

        /// <summary>
        /// Candidate strings are the expression text (only when the property is set) and the
        /// display name, plus dictionary keys and values or collection items. Each matching
        /// candidate rebuilds resultName, so the last matching candidate decides the label.
        /// </summary>
        SearchResult GetProperty(SearchParameters searchParameters, ModelItem activity, ModelProperty property, string propertyPath, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var displayName = property.GetDisplayName();
            var expressionString = property.IsSet ? property.GetExpressionString() : null;
            string resultName = string.Empty;
            var strings = new List<string> { expressionString, displayName };
            double weight = 0;

            // Argument items contribute their expression text or computed value's ToString; other
            // items contribute their expression string. Nulls may be added and are skipped in the
            // matching loop.
            void AddArgumentValueToList(ModelItem modelItem, List<string> itemsToAddIn)
            {
                if (modelItem.IsArgument())
                {
                    var exp = modelItem.Content.ComputedValue as ITextExpression;
                    itemsToAddIn.Add(exp?.ExpressionText ?? (modelItem.Content.ComputedValue?.ToString()));
                }
                else
                {
                    itemsToAddIn.Add(modelItem.Content?.GetExpressionString());
                }
            }

            if (property.IsDictionary)
            {
                foreach (var item in property.Dictionary)
                {
                    strings.Add(item.Key.GetCurrentValue()?.ToString());
                    AddArgumentValueToList(item.Value, strings);
                }
            }
            else if (property.IsCollection)
            {
                foreach (var item in property.Collection)
                {
                    AddArgumentValueToList(item, strings);
                }
            }

            foreach (var str in strings)
            {
                if (str != null && FuzzySearch.IsFuzzyEqual(str, searchParameters.SearchString, out weight, searchParameters.SearchOptions))
                {
                    var searchStringMatch = TextSearchUtils.GetMatchLineWithEllipsis(searchParameters.SearchString, str, searchParameters.SearchOptions);
                    resultName = SearchExtensions.FormatPropertyResultName(displayName, expressionString, searchStringMatch);
                }
            }

            // An empty resultName means no candidate matched, so no result is returned.
            if (!String.IsNullOrEmpty(resultName))
            {
                var idRef = WorkflowViewState.GetIdRef(activity.GetCurrentValue());

                return new SearchResult(new DesignerPropertySearchResultId { Id = propertyPath, FilePath = designerWrapper.FilePath, IdRef = idRef }, resultName, GetDescription(activity, designerWrapper, projectRootPath), new[] { "Property" },
                    Id, weight);
            }
            return null;
        }

        /// <summary>
        /// Reads the activity's AnnotationText property if present; a missing property or
        /// non-string value yields nothing. The result uses an activity id, so focusing it goes to
        /// the annotated activity, and its label is the matching line with ellipsis.
        /// </summary>
        SearchResult GetAnnotation(SearchParameters searchParameters, ModelItem activity, IWorkflowDesigner designerWrapper, string projectRootPath)
        {
            var annotationText = activity.Properties.FirstOrDefault(p => p.Name == "AnnotationText")?.Value?.GetCurrentValue() as string;

            if (annotationText == null)
            {
                return null;
            }

            if (FuzzySearch.IsFuzzyEqual(annotationText, searchParameters.SearchString, out double weight, searchParameters.SearchOptions))
            {
                var searchStringMatch = TextSearchUtils.GetMatchLineWithEllipsis(searchParameters.SearchString, annotationText, searchParameters.SearchOptions);
                var idRef = WorkflowViewState.GetIdRef(activity.GetCurrentValue());

                return new SearchResult(new DesignerActivitySearchResultId { FilePath = designerWrapper.FilePath, IdRef = idRef }, searchStringMatch, GetDescription(activity, designerWrapper, projectRootPath), new[] { "Annotation" },
                    Id, weight);
            }

            return null;
        }

        /// <summary>
        /// Drops the scenario cache so the next scenario search rebuilds it from the current
        /// context; ids from the old cache no longer resolve in ExecuteResult.
        /// </summary>
        public void ClearState()
        {
            _scenarios = null;
        }
    }
}
