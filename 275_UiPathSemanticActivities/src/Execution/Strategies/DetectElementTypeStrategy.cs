/*
 * Classifies the matched target element and stores the result as a FormElementType under the
 * "FormElementType" key in the context's typed bag. Checkboxes and radios map directly. Rows and
 * combobox or plain items are checked for a date format: they become Datepicker when one is found,
 * and Dropdown or Input otherwise. On desktop the date format is read from the text anchor. In a
 * browser it comes from the element's date-time info or a calendar interaction. A new DateTimeInfo
 * is written onto the raw element when no format was already present.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Execution.Strategies;

[ExecutionStrategy("DetectElementTypeStrategy.V1")]
internal class DetectElementTypeStrategy : IStrategy
{
    private readonly IExecutionActionService _executionActionService;
    private readonly ISemaJsRunnerService _jsRunner;

    public DetectElementTypeStrategy(IExecutionActionService executionActionService, ISemaJsRunnerService jsRunner)
    {
        _executionActionService = executionActionService;
        _jsRunner = jsRunner;
    }

    public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        var rawElement = context.Matching.TargetElement.RawElement;
        if (rawElement is null)
        {
            // Without a raw element nothing is stored and false is returned.
            return false;
        }

        switch (rawElement.ElementType)
        {
            case UIElementType.Checkbox:
                context.TypedBag.Set("FormElementType", FormElementType.Checkbox);
                break;
            case UIElementType.Radio:
                context.TypedBag.Set("FormElementType", FormElementType.RadioButton);
                break;
            case UIElementType.Row:
                context.TypedBag.Set("FormElementType", await TryGetDateTimeFormatAsync(context, token) ? FormElementType.Datepicker : FormElementType.Dropdown);
                break;
            case UIElementType.ComboboxItem:
            case UIElementType.Item:
                context.TypedBag.Set("FormElementType", await TryGetDateTimeFormatAsync(context, token) ? FormElementType.Datepicker : FormElementType.Input);
                break;
            default:
                // Any other element type ends the strategy with NotImplementedException rather
                // than false.
                throw new NotImplementedException($"{rawElement.ElementType} - no action implemented");
        }

        return true;
    }

    private async Task<bool> TryGetDateTimeFormatAsync(IExecutionContext context, CancellationToken token)
    {
        var result = context.IsBrowser ?
            await TryGetDateTimeFormatForBrowserAsync(context, token) :
            TryGetDateTimeFormatForDesktop(context);

        return result;
    }

    private static bool TryGetDateTimeFormatForDesktop(IExecutionContext context)
    {
        // The text anchor is null when the raw element is not an IRawUiNodeElement.
        if (!DateTimeHelper.TryGetFormat((context.Matching.TargetElement.RawElement as IRawUiNodeElement)?.TextAnchor, false, out var dateTimeFormat))
        {
            return false;
        }

        return TrySaveDateTimeInfoIntoContext(context, null, dateTimeFormat);
    }

    private async Task<bool> TryGetDateTimeFormatForBrowserAsync(IExecutionContext context, CancellationToken token)
    {
        _ = context.Matching.TargetElement.TryGetDateTimeInfo(out var dateTimeInfo);
        var dateTimeType = (DateTimeType)(dateTimeInfo?.Type ?? DateTimeType.None);

        // Component and date-range pickers are never reported as Datepicker here.
        if (dateTimeType is DateTimeType.Component or DateTimeType.DateRange)
        {
            return false;
        }

        var dateTimeFormat = dateTimeInfo?.FormatInfo;

        // The calendar is driven with no date only when no format is known but the source value
        // parses as a date; the format is then derived from the input's resulting value.
        if (dateTimeFormat is null && context.Matching.SourceElement.TryGetValueAsDatetime(fallbackFormat: null, out var parseResult))
        {
            if (!await _executionActionService.TryExecuteDatepickerUsingCalendarAsync(context, dateTime: null, token))
            {
                return false;
            }

            if (!DateTimeHelper.TryGetFormat(await _jsRunner.GetInputDatepickerValue(context.TargetNode), false, out dateTimeFormat))
            {
                return false;
            }
        }

        return TrySaveDateTimeInfoIntoContext(context, dateTimeInfo, dateTimeFormat);
    }

    private static bool TrySaveDateTimeInfoIntoContext(IExecutionContext context, IDateTimeInfo dateTimeInfo, SemaDateTimeFormatInfo dateTimeFormatInfo)
    {
        if (dateTimeFormatInfo is null)
        {
            return false;
        }

        // An existing format is kept as is, and the new one is not written over it.
        if (dateTimeInfo?.FormatInfo is not null)
        {
            return true;
        }

        // Only a RawUiNodeElement can receive the new Date-typed info; other element kinds report
        // false.
        if (context.Matching.TargetElement.RawElement is RawUiNodeElement rawElement)
        {
            rawElement.DateTimeInfo = new DateTimeInfo(DateTimeType.Date, Enums.DateTimeComponentType.None, dateTimeFormatInfo);
            return true;
        }

        return false;
    }
}
