/*
 * Holds one group of scenarios, sorted by ascending weight and wrapped as ScenarioDetails. The
 * first one is preselected, and its name is used as the group's name.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.ViewModels
{
    internal class ScenarioGroup : NotifyPropertyChangedImpl
    {
        private ScenarioDetails _selectedScenario;

        public ScenarioGroup(IEnumerable<IScenarioInstance> scenarios)
        {
            Scenarios = scenarios.OrderBy(s => s.Weight).Select(s => new ScenarioDetails(s)).ToArray();
            SelectedScenario = Scenarios.FirstOrDefault();
            ScenarioName = Scenarios.FirstOrDefault()?.Scenario.Name;
            // The group weight is the lowest scenario weight. Because Min throws on an empty
            // sequence, every group must contain at least one scenario.
            Weight = scenarios.Min(s => s.Weight);
        }

        public string ScenarioName { get; set; }

        public int Weight { get; }

        public IEnumerable<ScenarioDetails> Scenarios { get; }

        public ScenarioDetails SelectedScenario
        {
            get => _selectedScenario;
            set => SetIfChanged(value, ref _selectedScenario);
        }
    }
}
