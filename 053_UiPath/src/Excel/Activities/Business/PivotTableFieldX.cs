/*
 * Describes one pivot table field and records it into a PivotTableDescriptor supplied from
 * outside. A constraint added in the constructor requires a parent whose type name is
 * CreatePivotTableX or CreatePivotTableXv2. ValidateArguments checks the field name. At execution
 * the field name is appended to the descriptor's Columns, Rows, Filters or Values list according
 * to Type.
 */
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [Browsable(false)]
    public class PivotTableFieldX : BaseChildActivityWithDescriptor<PivotTableDescriptor>
    {
        [LocalizedDisplayName(nameof(Resources.PivotTableFieldX_TypeDisplayName))]
        [LocalizedCategory(nameof(Resources.Options))]
        public PivotTableFieldType Type { get; set; }

        [LocalizedDisplayName(nameof(Resources.PivotTableFieldX_FunctionDisplayName))]
        [LocalizedCategory(nameof(Resources.Options))]
        public PivotTableFunction Function { get; set; }

        [LocalizedDisplayName(nameof(Resources.PivotTableFieldX_FieldNameDisplayName))]
        [LocalizedCategory(nameof(Resources.Options))]
        [RequiredArgument]
        [MetadataInfo(Key = "DropdownOptions", Value = "ShowIterator")]
        [MetadataInfo(Key = "DropdownOptions", Value = "ShowClear")]
        [MetadataInfo(Key = "DropdownOptions", Value = "ShowTools")]
        [MetadataInfo(Key = "DropdownOptions", Value = "ShowAdvancedEditor")]
        public InArgument<string> FieldName { get; set; }

        public PivotTableFieldX()
        {
            // The parent check compares only type names, so any activity whose class name equals
            // one of the two create activities satisfies it. The message names only the v2
            // activity.
            Constraint constraint = ActivityConstraints.HasParent<PivotTableFieldX>(
                     (Activity act) => act.GetType().Name == typeof(CreatePivotTableX).Name || act.GetType().Name == typeof(CreatePivotTableXv2).Name,
                     string.Format(Resources.ValidationMessage, nameof(CreatePivotTableXv2)), false);

            Constraints.Add(constraint);
        }

        protected override void ExecuteDoWork(ActivityContext context, PivotTableDescriptor descriptor)
        {
            var fieldName = FieldName.Get(context);

            // A Type outside the four listed cases adds nothing. Only Value fields carry the
            // aggregation Function, and the other kinds ignore it.
            switch (Type)
            {
                case PivotTableFieldType.Column:
                    descriptor.Columns.Add(new ColumnPivotTableFieldDescription { Name = fieldName });
                    break;
                case PivotTableFieldType.Row:
                    descriptor.Rows.Add(new RowPivotTableFieldDescription { Name = fieldName });
                    break;
                case PivotTableFieldType.Filter:
                    descriptor.Filters.Add(new FilterPivotTableFieldDescription { Name = fieldName });
                    break;
                case PivotTableFieldType.Value:
                    descriptor.Values.Add(new ValuePivotTableFieldDescription { Name = fieldName, Function = Function });
                    break;
            }

        }

        protected override void ValidateArguments(ActivityContext context)
        {
            // FieldName is the only argument checked here. Type and Function are plain properties
            // that go through no validation.
            ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(FieldName, context, Resources.CreatePivotTableFieldCannotBeEmpty);
        }
    }
}
