/*
 * Gives the shared for-each designer logic the row variable name for Excel row loops, and accepts
 * both ExcelForEachRowX and ExcelForEachRow. The model item is validated first, and any other type
 * throws ArgumentException. The name is then read from the first argument of the loop body.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;
internal sealed class ExcelForEachRowXDescriptor : ForEachScope
{
    
    public override string DefaultVariableName => UiPath.Excel.Activities.Business.ExcelForEachRowX.RowVariableName;

    public override string GetVariableName(ModelItem modelItem)
    {
        ValidateTypeOrThrow(modelItem);

        // ExcelForEachRowX is tried first. Anything else that passed validation is an
        // ExcelForEachRow.
        if (modelItem.GetCurrentValue() is UiPath.Excel.Activities.Business.ExcelForEachRowX forEach)
            return GetVariableName(forEach);

        return GetVariableName(modelItem.GetCurrentValue() as UiPath.Excel.Activities.Business.ExcelForEachRow);
    }

    protected override void ValidateTypeOrThrow(ModelItem modelItem)
    {
        // Passes only if the value is one of the two row-loop types. The message names only
        // ExcelForEachRowX.
        if (modelItem.GetCurrentValue() is not UiPath.Excel.Activities.Business.ExcelForEachRowX &&
            modelItem.GetCurrentValue() is not UiPath.Excel.Activities.Business.ExcelForEachRow)
        {
            throw new ArgumentException($"Expected {typeof(UiPath.Excel.Activities.Business.ExcelForEachRowX)} but got {modelItem.ItemType}");
        }
    }
    internal string GetVariableName(UiPath.Excel.Activities.Business.ExcelForEachRowX forEach)
    {
        // Returns null when the loop, its body or the body's first argument is missing.
        return forEach?.Body?.Argument1?.Name;
    }

    internal string GetVariableName(UiPath.Excel.Activities.Business.ExcelForEachRow forEach)
    {
        return forEach.Body?.Argument1?.Name;
    }
}
