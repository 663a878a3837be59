/*
 * Checks at design time that a condition's operator and its operand agree. It looks only at
 * whether an expression is bound, not at its value.
 */
using System.Activities;
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business.Filter
{
    public class AdvancedFilterCondition
    {
        public InArgument<string> Value { get; set; }

        public ExcelFilterOperator Operator { get; set; }

        /// <summary>
        /// The two checks run separately, and each adds its own error. For example, an operator
        /// that takes an operand with no Value bound gives one error and false.
        /// </summary>
        internal bool IsValid(CodeActivityMetadata metadata)
        {
            bool isValid = true;

            if (Operator.TakesOperand() && Value?.Expression is null)
            {
                metadata.AddValidationError(string.Format(Properties.UiPath_Excel_Activities.OperatorNeedsOperand, Operator));
                isValid = false;
            }

            if (Operator.DoesNotTakeOperand() && Value?.Expression is not null)
            {
                metadata.AddValidationError(string.Format(Properties.UiPath_Excel_Activities.OperatorNeedsNoOperand, Operator));
                isValid = false;
            }

            return isValid;
        }
    }
}
