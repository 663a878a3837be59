/*
 * Fills a NetSuite form field in a browser, either by typing into a simple input or by setting a
 * rich-text editor's value through a JavaScript runner. ExecuteAsync first checks for a browser,
 * an uncancelled token and the NetSuite framework, and then hands off to TryExecuteAsync.
 * TryExecuteAsync reads the NetSuite framework info and dispatches on its input type. Both writing
 * paths take the value from the matched source element, wait 300 ms and then try to clear focus. A
 * disabled target counts as handled without being touched, while missing framework info or another
 * input type yields false.
 */
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("NetSuiteTypeIntoStrategy.V1")]
    internal class NetSuiteTypeIntoStrategy : IStrategy
    {
        private readonly IExecutionActionService _executionActionService;
        private readonly IActivityActionService _activityActionService;
        private readonly ISemaJsRunnerService _semaJsRunnerService;
        private readonly IDriverService _driverService;

        public NetSuiteTypeIntoStrategy(
            IExecutionActionService executionActionService,
            IActivityActionService activityActionService,
            ISemaJsRunnerService semaJsRunnerService,
            IDriverService driverService)
        {
            _executionActionService = executionActionService;
            _activityActionService = activityActionService;
            _semaJsRunnerService = semaJsRunnerService;
            _driverService = driverService;
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            // All three gates run before any work, so a token that is already cancelled returns
            // false here instead of throwing.
            if (!context.IsBrowser || token.IsCancellationRequested || context.GetFrameworkType() != DOMFrameworkType.NetSuite)
            {
                return false;
            }

            return await TryExecuteAsync(context, token);
        }

        private async Task<bool> TryExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            // The framework type matched, but the detailed info can still be missing; without it
            // there is no input type to dispatch on.
            if (!context.TryGetFrameworkInfo<NetSuiteFrameworkInfo>(out var frameworkInfo))
            {
                return false;
            }

            // A disabled field returns true, so the strategy reports success even though nothing
            // was typed.
            if (_driverService.GetAttribute<bool>(context.TargetNode, UiNodeAttribute.Disabled))
            {
                return true;
            }

            // Input types other than Simple and RichText fall through to the false below.
            switch (frameworkInfo.InputType)
            {
                case NetSuiteInputType.Simple: return await TryExecuteSimpleInputAsync(context, token);
                case NetSuiteInputType.RichText: return await TryExecuteRichTextEditorAsync(context, token);
            }

            return false;
        }

        private async Task<bool> TryExecuteSimpleInputAsync(IExecutionContext context, CancellationToken token)
        {
            var value = context.Matching.SourceElement.Value;

            // The value is typed with window messages rather than another input method.
            await _activityActionService.TypeIntoAsync(
                ActivityActionHelpers.GetTypeIntoData(context.TargetNode, InputMethod.SendWindowMessages, value, NEmptyFieldMode.Empty),
                token);
            token.ThrowIfCancellationRequested();

            // The pause sits between writing the value and clearing focus; a cancel during the
            // pause throws from Task.Delay itself.
            await Task.Delay(300, token);
            token.ThrowIfCancellationRequested();

            await _executionActionService.TryClearFocusAsync(context, token);

            return true;
        }

        private async Task<bool> TryExecuteRichTextEditorAsync(IExecutionContext context, CancellationToken token)
        {
            var value = context.Matching.SourceElement.Value;

            // A failed script call throws FrameworkExecutionException rather than returning false,
            // so the failure is raised instead of being reported as not handled.
            if (!await _semaJsRunnerService.SetNetSuiteRichTextValue(context.TargetNode, value))
            {
                throw new FrameworkExecutionException(DOMFrameworkType.NetSuite);
            }
            // The script call does not take the token, so cancellation is only noticed after it
            // finishes.
            token.ThrowIfCancellationRequested();

            await Task.Delay(300, token);
            token.ThrowIfCancellationRequested();

            await _executionActionService.TryClearFocusAsync(context, token);

            return true;
        }
    }
}
