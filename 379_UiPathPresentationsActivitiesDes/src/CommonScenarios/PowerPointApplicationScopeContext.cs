/*
 * Tells common-scenario tooling which argument the PowerPoint application scope provides. Only in
 * the Execution context does it yield one argument, at the path "Body.Argument"; other contexts
 * yield nothing.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.CommonScenarios;

namespace UiPath.Presentations.Activities.Design.CommonScenarios
{
    internal class PowerPointApplicationScopeContext : ContextDefinition<PowerPointApplicationScope>
    {
        protected override IEnumerable<ContextArgument> GetActivityArguments(ActivityContextType contextType)
        {
            if (contextType == ActivityContextType.Execution)
            {
                yield return new ContextArgument(null, nameof(PowerPointApplicationScope.Body) +
                                                       $".{nameof(System.Activities.ActivityAction<PowerPointApplicationScope>.Argument)}");
            }
        }
    }
}
