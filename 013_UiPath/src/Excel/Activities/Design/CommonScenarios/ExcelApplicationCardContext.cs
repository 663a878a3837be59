/*
 * Supplies the design-time context arguments for ExcelApplicationCard. For a variable context it
 * yields one argument pointing at the card's variable property path, and for every other context
 * type it yields nothing.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.CommonScenarios
{
    internal class ExcelApplicationCardContext : ContextDefinition<ExcelApplicationCard>
    {
        /// <summary>
        /// One shared descriptor serves all instances, and only its VariablePropertyPath is read
        /// here.
        /// </summary>
        private static readonly ExcelApplicationCardDescriptor _excelInfo = new ExcelApplicationCardDescriptor();

        protected override IEnumerable<ContextArgument> GetActivityArguments(ActivityContextType contextType)
        {
            if (contextType == ActivityContextType.Variable)
            {
                yield return new ContextArgument((string)null, _excelInfo.VariablePropertyPath, (string)null);
            }
        }
    }
}
