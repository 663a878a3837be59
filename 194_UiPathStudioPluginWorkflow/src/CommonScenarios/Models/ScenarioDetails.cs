/*
 * Pairs one scenario instance with a text description of its matched arguments. The description is
 * built once, in the constructor, and does not change afterwards.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Models
{
    internal class ScenarioDetails
    {
        public ScenarioDetails(IScenarioInstance scenario)
        {
            Scenario = scenario;
            Description = GetDescription(scenario.MatchedArguments.Arguments);
        }

        private string GetDescription(IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ScenarioArgument> args)
        {
            // Groups the arguments by their owning model item so that each activity appears once,
            // followed by its argument names.
            var groupedArgs = args.GroupBy(
                arg => arg.Owner,
                arg => arg.Argument);

            StringBuilder str = new StringBuilder();

            foreach (var group in groupedArgs)
            {
                // Each group renders as "DisplayName: a,b", and groups are appended with no
                // separator. For example, owners "Read" with x,y and "Write" with z give "Read:
                // x,yWrite: z". A missing DisplayName value prints as empty.
                str.Append(
                    string.Format("{0}: {1}", group.Key.Properties["DisplayName"]?.ComputedValue, string.Join(",", group.Select(g => g.ArgumentName).ToArray())));
            }

            return str.ToString();
        }

        public string Description { get; }

        public IScenarioInstance Scenario { get; }
    }
}
