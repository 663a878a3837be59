/*
 * Base for strategies that type a date into a datepicker, with GetValueToType building the text.
 * It reads the target's date-time info and parses the source element's value with that format. It
 * then expands the format, trims disabled sections for standard date-time types, formats the date
 * back to text and may insert the [k(right)] text after the year. Any failed step returns empty
 * text.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Strategies;

internal abstract class BaseTypeIntoDatepickerStrategy : IStrategy
{
    public abstract Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token);

    protected static (string Text, DateTime ToDate) GetValueToType(IExecutionContext context)
    {
        var toDateTime = DateTime.MinValue;
        if (!context.Matching.TargetElement.TryGetDateTimeInfo(out var dateTimeInfo))
        {
            return (string.Empty, toDateTime);
        }

        if (!context.Matching.SourceElement.TryGetValueAsDatetime(dateTimeInfo.FormatInfo, out toDateTime))
        {
            return (string.Empty, toDateTime);
        }

        var targetIsStandardType = dateTimeInfo.Type.IsStandardDateTimeType();
        var defaultFormatInfo = dateTimeInfo.FormatInfo;

        var expandedFormat = DateTimeHelper.ExpandFormat(defaultFormatInfo.Format);
        var culture = defaultFormatInfo.FormatInfo;

        if (targetIsStandardType)
        {
            expandedFormat = DateTimeUtils.TrimDateTimeDisabledSections(expandedFormat, dateTimeInfo.MinDate, dateTimeInfo.MaxDate, context.BrowserType);
        }

        var targetDateTimeFormat = new SemaDateTimeFormatInfo(expandedFormat, culture);
        if (!DateTimeHelper.TryGetDateStringFromDateTime(toDateTime, targetDateTimeFormat, out var text))
        {
            return (string.Empty, toDateTime);
        }

        // The [k(right)] text is added only for standard types, and only when no maximum date is
        // set or the browser does not support disabled sections.
        var needToAddClickButtonAtTheEnd = dateTimeInfo.MaxDate.IsNullOrEmpty() || !context.BrowserType.SupportsDateTimeDisabledSections();
        if (targetIsStandardType && needToAddClickButtonAtTheEnd)
        {
            text = InsertRightButtonIntoDateTimeValue(expandedFormat, text);
        }

        return (text, toDateTime);
    }

    private static string InsertRightButtonIntoDateTimeValue(string format, string value)
    {
        // Example: format "MM/dd/yyyy HH:mm" gives index 10, so "01/02/2024 10:30" becomes
        // "01/02/2024[k(right)] 10:30". A format without 'y', or one ending in the year, leaves
        // the value unchanged.
        var indexOfTimeSection = format.LastIndexOf('y') + 1;
        return indexOfTimeSection == 0 || indexOfTimeSection >= format.Length
            ? value
            : value.Insert(indexOfTimeSection, "[k(right)]");
    }
}
