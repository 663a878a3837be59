/*
 * Writes one value, converted to text, into a destination range of a workbook. ExecuteAsync
 * validates the range, then calls FillRangeInternal synchronously. FillRangeInternal runs the
 * write through the workbook's ExecuteInReadyState and checks the context's cancellation flag
 * before and after converting the value.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business;

/// <summary>
/// Fill the Range specified
/// </summary>

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class FillRangeX: ExcelBusinessActivity
{
    /// <summary>
    /// Destination range that will be fill with the specified value
    /// </summary>      
    [LocalizedCategory(nameof(Resources.Destination))]
    [LocalizedDisplayName(nameof(Resources.FillRangeX_WhereToWrite))]
    [RequiredArgument]
    public InArgument<IWellDefinedReadWriteRangeRef> DestinationRange { get; set; }

    /// <summary>
    /// Data to be used to fill the range
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.FillRangeX_WhatToWrite))]
    [RequiredArgument]
    public InArgument<object> Value { set; get; }

    protected internal override Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
        var destinationRange = this.DestinationRange.Get(context);
        var value = this.Value.Get(context);

        CheckParams(destinationRange);
        // The fill runs on the calling thread rather than on a task. Cancellation is read through
        // a delegate over context.IsCancellationRequested, so a cancel requested before the write
        // skips it.
        FillRangeInternal(destinationRange, value, cancelCheck: () => context.IsCancellationRequested);

        // Nothing needs to be set on completion, so an already completed task with an empty
        // callback is returned.
        return Task.FromResult( new Action<AsyncCodeActivityContext>(_ => { }));
    }

    internal static void CheckParams(IWellDefinedReadWriteRangeRef range)
    {
        if (!range.IsValidRange())
            throw new ArgumentNullException(
                string.Format(Resources.RangeArgumentInvalid, Resources.Range));
    }

    internal static void FillRangeInternal(
        IWellDefinedReadWriteRangeRef destinationRange,
        object value,
        Func<bool> cancelCheck)
    {
        var destinationWorkBook = destinationRange.AsInternal().Parent.GetWorkbook();

        destinationWorkBook.ExecuteInReadyState(() =>
        {
            if (cancelCheck())
                return;

            // A null value becomes a null string instead of throwing; any other object is written
            // as its ToString text, e.g. the integer 5 becomes "5".
            var data = value?.ToString();

            if (cancelCheck())
                return;

            destinationWorkBook.MetadataOperations.WriteCellWithOffset(
                destinationRange.Worksheet,
                destinationRange.Address,
                data, 0, false);
        });
    }
}
