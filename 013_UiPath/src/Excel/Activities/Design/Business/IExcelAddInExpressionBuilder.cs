/*
 * Adds one call that builds an expression from a selection, reports its type and resets the
 * builder.
 */
using System;
using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Business
{
    internal interface IExcelAddInExpressionBuilder : IExcelExpressionBuilder
    {
        string BuildAndReset(SelectionResponse selection, Type autoCompleteType, out Type expressionType);
    }
}
