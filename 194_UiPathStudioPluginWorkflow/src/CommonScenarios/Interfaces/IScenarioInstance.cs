/*
 * Contracts for finding and applying scenarios at a workflow location. The services build a
 * context trace from an activity and its parents, and return matching scenarios either for that
 * trace or for a container and insert index. Each scenario carries its matched arguments, display
 * text, a UI element, a weight and a group key, and applies itself to yield a result.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces
{
    internal interface ICommonScenariosService
    {
        /// <summary>
        /// Metadata is an optional list of key-value pairs and defaults to null.
        /// </summary>
        System.Collections.Generic.IReadOnlyList<IScenarioInstance> GetContextScenarios(ContextTrace contextTrace, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> metadata = null);
        System.Collections.Generic.IEnumerable<IScenarioInstance> GetContextScenarios(ModelItem locationContainer, int locationInsertIndex, ModelTreeManager modelTreeManager);
        string GetScenarioArgumentsDescription(MatchedArguments args);
    }

    internal interface IContextTraceService
    {
        ContextTrace GetContextTrace(System.Activities.Activity target, ModelTreeManager modelTreeManager);
        System.Activities.Activity[] GetParents(System.Activities.Activity target);
        /// <summary>
        /// Stores the scenario's bindings through the given model tree manager.
        /// </summary>
        void SaveBindings(IScenarioInstance scenario, ModelTreeManager modelTreeManager);
    }

    internal interface IScenarioInstance
    {
        MatchedArguments MatchedArguments { get; }

        string Name { get; }
        string Description { get; }
        FrameworkElement GetUi();
        ScenarioResult Apply();
        int Weight { get; }
        object GroupKey { get; }
    }
}
