/*
 * Obsolete pivot table activity that keeps its own properties but hands the work to
 * CreatePivotTableXv2. It is a parent activity parameterised with PivotTableFieldX and
 * PivotTableDescriptor. ValidateArguments checks the name and both ranges,
 * ModifyDescriptorBeforeExecution copies the layout and values options onto the descriptor, and
 * ExecuteDoWork reads the inputs and calls the shared static implementation.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [Obsolete("Deprecated, use CreatePivotTableXv2 instead")]
    [ToolboxItemFilter(Constants.BusinessCategory)]
    [ToolboxItemFilter(Constants.ModernCategory)]
    public class CreatePivotTableX : BaseParentActivityWithDescriptor<PivotTableFieldX, PivotTableDescriptor>
    {
        #region Properties

        /// <summary>
        /// Source data for the new pivot table; it must be a valid range.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CreatePivotTable_TableRange))]
        [RequiredArgument]
        public InArgument<IWellDefinedReadRangeRef> Range { get; set; }

        /// <summary>
        /// Name of the pivot table to create; a null or empty value throws with the table-name
        /// message.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CreatePivotTable_NewTableName))]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// Where the pivot table is placed; it must be a valid range.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CreatePivotTable_DestinationRange))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> DestinationRange { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CreatePivotTable_LayoutRowType))]
        [RequiredArgument]
        public PivotTableLayoutRowType LayoutRowType { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CreatePivotTableValuesMode))]
        public PivotTableValuesMode ValuesMode { get; set; }

        /// <summary>
        /// Getter-only and hidden from the property grid, so it stays true and cannot be changed in
        /// the designer.
        /// </summary>
        [Browsable(false)] 
        public bool HasHeaders { get; } = true;

        protected override string DoDisplayName => Resources.Do;

        protected override string NoChildActivitiesFoundError => Resources.NoChildActivitiesFound;

        #endregion


        #region Constructors

        public CreatePivotTableX() : base(true)
        {
        }

        #endregion


        #region Protected Methods

        protected override void ValidateArguments(ActivityContext context)
        {
            ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(TableName, context, Resources.TableNameException);
            ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);
            ExcelActivityArgumentHelper.GetValidRangeOrThrow(DestinationRange, context);
        }

        /// <summary>
        /// Runs the base adjustment first, then overwrites the descriptor's ValuesMode and
        /// LayoutRowType with this activity's settings.
        /// </summary>
        protected override void ModifyDescriptorBeforeExecution(PivotTableDescriptor descriptor)
        {
            base.ModifyDescriptorBeforeExecution(descriptor);
            descriptor.ValuesMode = ValuesMode;
            descriptor.LayoutRowType = LayoutRowType;
        }

        protected override void ExecuteDoWork(ActivityContext context, PivotTableDescriptor descriptor)
        {
            // Get activity inputs
            var tableName = TableName.Get(context);
            var range = Range.Get(context);
            var destinationRange = DestinationRange.Get(context);

            // Refactored in terms of CreatePivotTableXv2
            CreatePivotTableXv2.InternalExecuteDoWork(descriptor, tableName, range, destinationRange);
        }

        #endregion
    }
}
