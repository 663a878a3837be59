/*
 * Builds a pivot table from a source range into a destination range in the same workbook, using a
 * descriptor filled from child activities. ValidateArguments rejects an empty table name and
 * invalid ranges before any work starts. ModifyDescriptorBeforeExecution stores the values mode
 * and row layout on the descriptor. ExecuteDoWork reads the arguments and passes them to
 * InternalExecuteDoWork. That method checks that both ranges belong to one workbook, turns a table
 * source into a cell address, and asks the destination workbook to create the pivot table.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class CreatePivotTableXv2 : BaseParentActivityWithDescriptor<PivotTableFieldX, PivotTableDescriptor>
    {
        /// <summary>
        /// This property is fixed at true, has no setter and is hidden from the designer.
        /// </summary>
        [Browsable(false)]
        public bool HasHeaders { get; } = true;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreatePivotTable_TableRange")]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreatePivotTable_NewTableName")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreatePivotTable_DestinationRange")]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> DestinationRange { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreatePivotTable_LayoutRowType")]
        [RequiredArgument]
        public PivotTableLayoutRowType LayoutRowType { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreatePivotTableValuesMode")]
        public PivotTableValuesMode ValuesMode { get; set; }

        protected override string DoDisplayName => UiPath_Excel_Activities.Do;
        protected override string NoChildActivitiesFoundError => UiPath_Excel_Activities.NoChildActivitiesFound;

        public CreatePivotTableXv2() : base(true)
        {
        }

        protected override void ValidateArguments(ActivityContext context)
        {
            ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(TableName, context, UiPath_Excel_Activities.TableNameException);
            ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);
            ExcelActivityArgumentHelper.GetValidRangeOrThrow(DestinationRange, context);
        }

        /// <summary>
        /// The base implementation runs first. The two designer settings are then stored on the
        /// descriptor, so they are present when ExecuteDoWork receives it.
        /// </summary>
        protected override void ModifyDescriptorBeforeExecution(PivotTableDescriptor descriptor)
        {
            base.ModifyDescriptorBeforeExecution(descriptor);
            descriptor.ValuesMode = ValuesMode;
            descriptor.LayoutRowType = LayoutRowType;
        }

        protected override void ExecuteDoWork(ActivityContext context, PivotTableDescriptor descriptor)
        {
            var destinationTableName = TableName.Get(context);
            var source = Range.Get(context);
            var destination = DestinationRange.Get(context);

            InternalExecuteDoWork(descriptor, destinationTableName, source, destination);
        }

        internal static void InternalExecuteDoWork(PivotTableDescriptor descriptor, string destinationTableName, IReadRangeRef source, IReadWriteRangeRef destination)
        {
            // reverse filters order
            descriptor.Filters.Reverse();
            var sourceExcelProcess = source.AsInternal().Parent.GetWorkbook();
            var destinationExcelProcess = destination.AsInternal().Parent.GetWorkbook();

            // Workbooks are compared by FullName. A destination in another file raises an
            // ExcelException whose message includes the new table name.
            if (sourceExcelProcess.FullName != destinationExcelProcess.FullName)
            {
                throw new ExcelException(string.Format(UiPath_Excel_Activities.DestinationRangeException, destinationTableName));
            }

            var rangeAddressOrTableName = source.TryGetTableNameOrAddress();

            // For a table source, the table name is looked up in the workbook metadata and
            // replaced by the table's address. A table source therefore reaches CreateRange as a
            // plain address.
            if (source.AsInternal().RangeType == ExcelRangeType.Table)
            {
                var tableRange = sourceExcelProcess.MetadataOperations.GetExcelMetadataForRange(rangeAddressOrTableName, source.Worksheet, true);
                rangeAddressOrTableName = tableRange.Address;
            }

            // The source wrapper is disposed when the method returns, after CreatePivotTable has
            // used it.
            using var createdRange = sourceExcelProcess.CreateRange(source.Worksheet, rangeAddressOrTableName);
            destinationExcelProcess.PivotTableOperations.CreatePivotTable(createdRange, destination.Worksheet, destination.Address, destinationTableName, descriptor);
        }
    }
}
