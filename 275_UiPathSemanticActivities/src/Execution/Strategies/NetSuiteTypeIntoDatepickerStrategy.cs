/*
 * Types a date into a NetSuite field in a browser page. It returns false when the target is not in
 * a browser, when cancellation is requested, or when the page framework is not NetSuite. A
 * disabled field is treated as done. Otherwise it types the first value from the base class's
 * GetValueToType when that value is non-empty, falls back to the raw source value, and then clears
 * focus.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("NetSuiteTypeIntoDatepickerStrategy.V1")]
    internal class NetSuiteTypeIntoDatepickerStrategy : BaseTypeIntoDatepickerStrategy
    {
        private readonly IExecutionActionService _executionActionService;
        private readonly IActivityActionService _activityActionService;
        private readonly IDriverService _driverService;

        public NetSuiteTypeIntoDatepickerStrategy(
            IExecutionActionService executionActionService,
            IActivityActionService activityActionService,
            IDriverService driverService)
        {
            _executionActionService = executionActionService;
            _activityActionService = activityActionService;
            _driverService = driverService;
        }

        public override async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.IsBrowser || token.IsCancellationRequested)
            {
                return false;
            }

            var framework = context.GetFrameworkType();
            if (framework != DOMFrameworkType.NetSuite)
            {
                return false;
            }

            // A disabled field reports success and nothing is typed into it.
            if (_driverService.GetAttribute<bool>(context.TargetNode, UiNodeAttribute.Disabled))
            {
                return true;
            }

            var tuple = GetValueToType(context);

            // Falls back to the unconverted source value when the first item of GetValueToType's
            // tuple is null or empty.
            if (!tuple.Item1.IsNullOrEmpty())
            {
                await _activityActionService.TypeIntoAsync(
                    ActivityActionHelpers.GetTypeIntoData(context.TargetNode, InputMethod.WinMessages, tuple.Item1),
                    token);
            }
            else
            {
                await _activityActionService.TypeIntoAsync(
                    ActivityActionHelpers.GetTypeIntoData(context.TargetNode, InputMethod.WinMessages, context.Matching.SourceElement.Value),
                    token);
            }

            // Cancellation during typing surfaces here as an exception rather than a false result.
            // Focus is cleared only when cancellation was not requested.
            token.ThrowIfCancellationRequested();
            await _executionActionService.TryClearFocusAsync(context, token);
            return true;
        }
    }
}
