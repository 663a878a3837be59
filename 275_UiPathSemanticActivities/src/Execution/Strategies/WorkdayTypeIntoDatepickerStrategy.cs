/*
 * Date-picker typing strategy limited to Workday pages. It returns false unless the context is a
 * browser, the token is not cancelled and the DOM framework is Workday, then defers to the base
 * strategy. CanExecuteUsingCalendar is overridden to false.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;
    using UiPath.Semantic.Activities.Execution.Services.Contracts;
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Services.Contracts;

    [ExecutionStrategy("WorkdayTypeIntoDatepickerStrategy.V1")]
    internal class WorkdayTypeIntoDatepickerStrategy : TypeIntoDatepickerStrategy
    {
        public WorkdayTypeIntoDatepickerStrategy(
            IExecutionActionService executionActionService,
            ISemaJsRunnerService semaJsRunnerService)
            : base(executionActionService, semaJsRunnerService)
        {
        }

        protected override bool CanExecuteUsingCalendar => false;

        public override async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            // A false result lets the state machine move on to the state's next strategy.
            if (!context.IsBrowser || token.IsCancellationRequested)
            {
                return false;
            }

            if (context.GetFrameworkType() != DOMFrameworkType.Workday)
            {
                return false;
            }

            return await base.ExecuteAsync(context, token);
        }
    }
}
