/*
 * Holds related scenario instances for selection. It orders them by ascending weight, wraps each
 * one in a ScenarioDetails, preselects the lightest and takes the group's name and weight from
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Models
{
    internal class ScenarioGroup : NotifyPropertyChangedImpl
    {
        private ScenarioDetails _selectedScenario;

        public ScenarioGroup(IEnumerable<IScenarioInstance> scenarios)
        {
            // Sorting ascending means that the first entry, which becomes the default selection
            // and supplies the name, has the lowest weight.
            Scenarios = scenarios.OrderBy(s => s.Weight).Select(s=> new ScenarioDetails(s)).ToArray();
            SelectedScenario = Scenarios.FirstOrDefault();
            ScenarioName = Scenarios.FirstOrDefault()?.Scenario.Name;
            // Min throws on an empty sequence, so a group needs at least one scenario. The input
            // is enumerated a second time here, after the ordering above.
            Weight = scenarios.Min(s => s.Weight);
        }

        public string ScenarioName { get; set; }

        public int Weight { get; }

        public IEnumerable<ScenarioDetails> Scenarios { get; }

        public ScenarioDetails SelectedScenario
        {
            get => _selectedScenario;
            set
            {
                SetIfChanged(value, ref _selectedScenario);
            }
        }
    }
}
