/*
 * Fills a date field by typing the raw source text, typing a formatted date, or driving the
 * calendar widget and checking the result. GetValueToType supplies both the string to type and the
 * source value as a DateTime. Branches are tried in order: no date-time info or an empty formatted
 * value, then standard date-time types, then the calendar path, and otherwise plain typing. The
 * calendar path reads the value back from the page through the JavaScript runner, parses it with
 * the field's format info and retypes the formatted string if it differs. Focus is cleared and
 * true is returned on every path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("TypeIntoDatepickerStrategy.V1")]
    internal class TypeIntoDatepickerStrategy : BaseTypeIntoDatepickerStrategy
    {
        private readonly IExecutionActionService _executionActionService;

        private readonly ISemaJsRunnerService _jsRunner;

        public TypeIntoDatepickerStrategy(
            IExecutionActionService executionActionService,
            ISemaJsRunnerService jsRunner)
        {
            _executionActionService = executionActionService;
            _jsRunner = jsRunner;
        }

        /// <summary>
        /// A subclass that overrides this to false skips the calendar path, so nonstandard types
        /// are typed as formatted strings.
        /// </summary>
        protected virtual bool CanExecuteUsingCalendar => true;

        public override async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            var (dateTimeValueToType, sourceValueAsDateTime) = GetValueToType(context);

            if (!context.Matching.TargetElement.TryGetDateTimeInfo(out var dateTimeInfo) || dateTimeValueToType.IsNullOrEmpty())
            {
                // Fallback to string input if no DateTime info found or no date in source
                await _executionActionService.TypeAsync(context, context.Matching.SourceElement.Value, TypeOptions.All, NPosition.L, 10, token);
            }
            else if (dateTimeInfo.Type.IsStandardDateTimeType())
            {
                // Standard date-time inputs take the formatted string directly, with no calendar
                // interaction or read-back.
                await _executionActionService.TypeAsync(context, dateTimeValueToType, TypeOptions.All, NPosition.L, 10, token);
            }
            else if (CanExecuteUsingCalendar)
            {
                await _executionActionService.TryExecuteDatepickerUsingCalendarAsync(context, sourceValueAsDateTime, token);

                // The calendar attempt is checked against the page instead of being trusted, and
                // typing is the recovery when the value did not stick.
                if (!await CheckDateTimeValueEqualityAsync(context, dateTimeInfo.FormatInfo, sourceValueAsDateTime, token))
                {
                    await _executionActionService.TypeAsync(context, dateTimeValueToType, TypeOptions.All, NPosition.L, 10, token);
                }
            }
            else
            {
                await _executionActionService.TypeAsync(context, dateTimeValueToType, TypeOptions.All, NPosition.L, 10, token);
            }

            // Focus is cleared whichever branch ran, and true is returned even if the final typed
            // value was never checked.
            await _executionActionService.TryClearFocusAsync(context, token);

            return true;
        }

        private async Task<bool> CheckDateTimeValueEqualityAsync(IExecutionContext context, SemaDateTimeFormatInfo formatInfo, DateTime sourceValueAsDateTime, CancellationToken token)
        {
            var filledValueInDom = await _jsRunner.GetInputDatepickerValue(context.TargetNode);
            // A page value that cannot be parsed with the field's format counts as a mismatch and
            // leads to retyping.
            if (!DateTimeHelper.TryGetDateTimeFromDateString(filledValueInDom, formatInfo, out var foundInDomValueAsDateTime))
            {
                return false;
            }

            // Any difference between the two DateTime values, including time of day, counts as a
            // mismatch.
            return sourceValueAsDateTime.Equals(foundInDomValueAsDateTime);
        }
    }
}
