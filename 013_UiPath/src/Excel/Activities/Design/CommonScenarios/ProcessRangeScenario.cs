/*
 * Offers a scenario that inserts a single new ExcelForEachRowX whatever the context is.
 * FindMatchingArguments ignores the trace and returns one shared placeholder match, and Apply
 * ignores the matched arguments.
 */
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.CommonScenarios
{
    internal class ProcessRangeScenario : ScenarioDefinition
    {
        /// <summary>
        /// Built once per scenario instance and returned by every FindMatchingArguments call. Its
        /// only argument has no model item, empty names and type object, so any change made to it
        /// would show in later calls.
        /// </summary>
        readonly MatchedArguments _defaultArguments = new MatchedArguments
        {
            Arguments = new[]
            {
                new ScenarioArgument((ModelItem)null, new ContextArgument(string.Empty, string.Empty, typeof(object), (string)null))
            }
        };

        public override ScenarioResult Apply(object ui, MatchedArguments arguments)
        {
            return new ScenarioResult
            {
                NewActivities = new[]
                {
                    new ExcelForEachRowX()
                }
            };
        }


        public override MatchedArguments FindMatchingArguments(System.Collections.Generic.IEnumerable<ScenarioArgument> contextPropertiesTrace)
        {
            return _defaultArguments;
        }

        public override string Name => UiPath_Excel_Activities_Design.Scenario_ProcessRange_Title;
        public override string Description => UiPath_Excel_Activities_Design.Scenario_ProcessRange_Description;
    }
}
