/*
 * Child of SortX that adds one column name and direction to the parent's SortXDescriptor.
 * ValidateArguments rejects a null or empty column name, and ExecuteDoWork maps SortDirection to
 * an OrderType and appends a SortXColumnModel.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [Browsable(false)]
    public class SortColumnX : BaseChildActivityWithDescriptor<SortX, SortXDescriptor>
    {
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        public SortDirectionType SortDirection { get; set; }

        protected override string ActivityInScopeValidationMessage => UiPath_Excel_Activities.ValidationMessage;

        public SortColumnX() : base()
        {
        }

        protected override void ValidateArguments(ActivityContext context)
        {
            ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(ColumnName, context, UiPath_Excel_Activities.NullColumnName_Exception);
        }

        protected override void ExecuteDoWork(ActivityContext context, SortXDescriptor descriptor)
        {
            var columnName = ColumnName.Get(context);
            // Any direction other than Ascending maps to Descending.
            var orderType = SortDirection == SortDirectionType.Ascending ? OrderType.Ascending : OrderType.Descending;

            // Each run appends one entry, so the entries follow the order in which these
            // activities execute.
            descriptor.SortColumns.Add(new SortXColumnModel(columnName, orderType));
        }
    }
}
