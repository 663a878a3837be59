/*
 * Two-condition filter joined by a logical operator. Validate needs at least one usable condition.
 * RegisterArguments exposes both operand arguments to the runtime. BuildFilter evaluates them and
 * hands the values and operators to the filter factory.
 */
using System.Activities;
using UiPath.Excel.Contract;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business.Filter;

public class AdvancedFilterArgument : IInnerFilter
{
    public AdvancedFilterCondition Condition1 { get; set; }

    public AdvancedFilterCondition Condition2 { get; set; }

    public LogicalOperator LogicalOperator { get; set; }

    void IInnerFilter.Validate(CodeActivityMetadata metadata)
    {
        // The && stops early: if Condition1 is valid, Condition2 is never checked and its operand
        // errors go unreported.
        if (ConditionIsNullOrInvalid(Condition1, metadata) &&
            ConditionIsNullOrInvalid(Condition2, metadata))
        {
            metadata.AddValidationError(Properties.UiPath_Excel_Activities.ProvideAtLeastOneFilter);
        }
    }

    private static bool ConditionIsNullOrInvalid(AdvancedFilterCondition condition, CodeActivityMetadata metadata)
    {
        return condition is null || !condition.IsValid(metadata);
    }

    void IInnerFilter.RegisterArguments(CodeActivityMetadata metadata)
    {
        // An absent condition leaves a null entry in this list.
        List<InArgument> operands = new ()
        {
            Condition1?.Value,
            Condition2?.Value
        };

        ActivityArgumentHelper.AddMultipleNonGenericArgumentsToMetadata(operands, metadata, null);
    }

    IExcelFilter IInnerFilter.BuildFilter(AsyncCodeActivityContext context)
    {
        // A missing condition gives a null value and the NONE operator, so either slot may be
        // empty.
        string value1 = Condition1?.Value?.Get(context);
        ExcelFilterOperator filterOperator1 = Condition1?.Operator ?? ExcelFilterOperator.NONE;

        string value2 = Condition2?.Value?.Get(context);
        ExcelFilterOperator filterOperator2 = Condition2?.Operator ?? ExcelFilterOperator.NONE;

        return ExcelFilterFactory.BuildAdvancedFilter(
            LogicalOperator,
            value1, filterOperator1,
            value2, filterOperator2);
    }
}
