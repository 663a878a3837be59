/*
 * Pairs a scenario definition with the arguments it matched and a sort weight, and forwards Name
 * and Description to the definition. The definition object itself is the group key, so instances
 * from the same definition group together.
 */
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using System.Windows;
using System.Activities;
using UiPath.Activities.Contracts.CommonScenarios;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Services
{
    internal class ScenarioInstance : IScenarioInstance
    {
        private FrameworkElement _ui;
        private readonly ScenarioDefinition _scenarioDefinition;

        public ScenarioInstance(ScenarioDefinition scenarioDefinition, MatchedArguments usedArguments, int weight = 0)
        {
            Weight = weight;
            _scenarioDefinition = scenarioDefinition;
            MatchedArguments = usedArguments;
        }

        public int Weight { get; set; }

        public object GroupKey => _scenarioDefinition;

        public MatchedArguments MatchedArguments { get;}

        public string Name => _scenarioDefinition.Name;

        public string Description => _scenarioDefinition.Description;

        /// <summary>
        /// The UI is built from the matched arguments on first request and cached, and Apply reuses
        /// that same element. A result that is not a FrameworkElement becomes null and is rebuilt
        /// on the next call.
        /// </summary>
        public FrameworkElement GetUi() =>  _ui ?? (_ui = _scenarioDefinition.GetUi(MatchedArguments) as FrameworkElement);

        public ScenarioResult Apply() => _scenarioDefinition.Apply(GetUi(), MatchedArguments);
    }
}
