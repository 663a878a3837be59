/*
 * Reports whether an ExcelFilterOperator needs a value to compare against; DoesNotTakeOperand
 * simply negates TakesOperand.
 */
namespace UiPath.Excel
{
    internal static class ExcelFilterOperatorExtensionMethods
    {
        internal static bool DoesNotTakeOperand(this ExcelFilterOperator filterOperator)
        {
            return !TakesOperand(filterOperator);
        }

        internal static bool TakesOperand(this ExcelFilterOperator filterOperator)
        {
            // Only NONE, EMPTY and NOTEMPTY work without an operand; any other value falls to the
            // default branch and counts as taking one.
            switch (filterOperator)
            {
                case ExcelFilterOperator.NONE:
                case ExcelFilterOperator.EMPTY:
                case ExcelFilterOperator.NOTEMPTY:
                    return false;
                default:
                    return true;
            }
        }
    }
}
