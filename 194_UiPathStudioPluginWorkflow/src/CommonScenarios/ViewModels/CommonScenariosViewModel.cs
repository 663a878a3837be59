/*
 * Groups the given scenarios by their group key into ScenarioGroup items, sorts those groups by
 * weight, and exposes them for display. Running a chosen scenario calls its Apply and hands the
 * scenario and its result to the callback supplied at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.ViewModels
{
    internal class CommonScenariosViewModel : NotifyPropertyChangedImpl
    {
        private readonly Action<IScenarioInstance, ScenarioResult> _handleScenarioResult;

        public CommonScenariosViewModel(IReadOnlyList<IScenarioInstance> scenarios, Action<IScenarioInstance, ScenarioResult> handleScenarioResult)
        {
            Scenarios = GetScenarioGroups(scenarios);
            _handleScenarioResult = handleScenarioResult;
        }

        private IReadOnlyList<ScenarioGroup> GetScenarioGroups(IReadOnlyList<IScenarioInstance> scenarios)
        {
            // A group's weight is the lowest weight among its scenarios. A weight of -1 is mapped
            // to int.MaxValue so those groups sort after all others; for example, group weights 3,
            // -1 and 1 come out in the order 1, 3, -1.
            return scenarios.GroupBy(s => s.GroupKey)
                .Select(group => new ScenarioGroup(group))
                .OrderBy(g => g.Weight == -1 ? int.MaxValue: g.Weight)
                .ToList();
        }

        public IReadOnlyList<ScenarioGroup> Scenarios { get; }

        public void ExecuteScenario(IScenarioInstance scenario) => _handleScenarioResult(scenario, scenario.Apply());
    }
}
