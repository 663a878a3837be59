/*
 * View model that holds a scenario instance and a description computed once at construction from
 * its matched arguments. The description groups arguments by their owning activity and skips any
 * without an owner. Each group is written as the owner's DisplayName, a colon, and the argument
 * names joined by commas, with groups concatenated without a separator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.ViewModels
{
    internal class ScenarioDetails
    {
        public ScenarioDetails(IScenarioInstance scenario)
        {
            Scenario = scenario;
            // Requires a non-null scenario whose MatchedArguments is non-null. The description is
            // not recomputed if the arguments change later.
            Description = GetDescription(scenario.MatchedArguments.Arguments);
        }

        private string GetDescription(IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ScenarioArgument> args)
        {
            var groups = from arg in args
                         group arg.Argument by arg.Owner into g
                         where g.Key is not null
                         select g;

            var builder = new StringBuilder();
            foreach(var group in groups)
            {
                builder.Append($"{group.Key.Properties["DisplayName"]?.ComputedValue}: {string.Join(",", group.Select(g => g.ArgumentName).ToArray())}");
            }

            return builder.ToString();
        }

        public string Description {get; }

        public IScenarioInstance Scenario { get; }



    }
}
