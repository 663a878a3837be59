/*
 * Types the matched source value into a non-browser control with all type options and then tries
 * to clear focus. Browser contexts return false without typing anything. Once typing starts, the
 * method returns true whatever the typing call produced.
 */
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("TypeIntoDesktopInputStrategy.V1")]
    internal class TypeIntoDesktopInputStrategy : IStrategy
    {
        private readonly IExecutionActionService _executionActionService;

        public TypeIntoDesktopInputStrategy(IExecutionActionService executionActionService)
        {
            _executionActionService = executionActionService;
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (context.IsBrowser)
            {
                return false;
            }

            var value = context.Matching.SourceElement.Value;

            // This overload is called without the position and numeric arguments that the
            // date-picker strategy passes.
            await _executionActionService.TypeAsync(context, value, TypeOptions.All, token);

            await _executionActionService.TryClearFocusAsync(context, token);

            return true;
        }
    }
}
