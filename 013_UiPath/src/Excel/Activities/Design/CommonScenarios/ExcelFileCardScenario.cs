/*
 * Offers a scenario that takes a FileInfo from the context trace and inserts an If activity that
 * opens the file in an ExcelApplicationCard when the file name ends in .xlsx.
 * FindMatchingArguments picks the first FileInfo argument. Apply builds its expressions from that
 * argument's expression text, so it expects the match to hold exactly one argument.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Linq;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Excel.Activities.Design.CommonScenarios
{
    internal class ExcelFileCardScenario : ScenarioDefinition
    {
        public override ScenarioResult Apply(object ui, MatchedArguments arguments)
        {
            // The condition is built as expression text, e.g. argument myFile gives
            // myFile.FullName.ToLower().EndsWith(".xlsx"). Lowercasing lets .XLSX match, while
            // .xls or .xlsm do not. Single() throws if the match is empty, and the If has no Else
            // branch.
            var ifActivity = new If
            {
                Condition = ArgumentHelper.CreateInArgument<bool>(
                    $"{arguments.Arguments.Single().Argument.ArgumentExpression}.FullName.ToLower().EndsWith(\".xlsx\")"),
                Then = new Sequence
                {
                    Activities =
                    {
                        new ExcelApplicationCard
                        {
                            WorkbookPath = ArgumentHelper.CreateInArgument<string>(
                            $"{arguments.Arguments.Single().Argument.ArgumentExpression}.FullName")
                        }
                    }
                }
            };

            return new ScenarioResult
            {
                NewActivities = new[]
                {
                    ifActivity
                }
            };
        }

        /// <summary>
        /// Take(1) keeps at most the first FileInfo argument, so the result is empty when the trace
        /// holds none.
        /// </summary>
        public override MatchedArguments FindMatchingArguments(System.Collections.Generic.IEnumerable<ScenarioArgument> contextPropertiesTrace)
        {
            return new MatchedArguments
            {
                Arguments = contextPropertiesTrace
                    .Where(a => typeof(System.IO.FileInfo) == a.Argument.Type)
                    .Take(1).ToArray()
            };
        }

        public override string Name => UiPath_Excel_Activities_Design.Scenario_ExcelFileCard_Title;
        public override string Description => UiPath_Excel_Activities_Design.Scenario_ExcelFileCard_Description;
    }
}
