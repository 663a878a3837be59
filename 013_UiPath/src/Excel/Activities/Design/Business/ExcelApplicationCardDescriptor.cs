/*
 * Describes the Excel application card to the shared card-scope designer logic: it gives the
 * default name for the card's scoped variable and reads the name actually set. A model item must
 * first wrap an ExcelApplicationCard, or ArgumentException is thrown. The name is then read from
 * the argument of the card's body delegate.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

internal sealed class ExcelApplicationCardDescriptor : CardScope
{
    /// <summary>
    /// Built with nameof as "Body.Argument", so renaming either member changes the path along with
    /// it.
    /// </summary>
    public string VariablePropertyPath => $"{nameof(UiPath.Excel.Activities.Business.ExcelApplicationCard.Body)}.{nameof(UiPath.Excel.Activities.Business.ExcelApplicationCard.Body.Argument)}";


    public override string DefaultVariableName => UiPath.Excel.Activities.Business.ExcelApplicationCard.DefaultVariableName;
        

    public override string GetVariableName(ModelItem modelItem)
    {
        ValidateTypeOrThrow(modelItem);

        return GetVariableName(modelItem.GetCurrentValue() as UiPath.Excel.Activities.Business.ExcelApplicationCard);
    }

    internal string GetVariableName(UiPath.Excel.Activities.Business.ExcelApplicationCard card)
    {
        // Returns null when the card, its body or the body's argument is missing.
        return card?.Body?.Argument?.Name;
    }

    protected override void ValidateTypeOrThrow(ModelItem modelItem)
    {
        if (modelItem.GetCurrentValue() is not UiPath.Excel.Activities.Business.ExcelApplicationCard)
        {
            throw new ArgumentException($"Wrong type {modelItem.ItemType} expected {typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard)}");
        }
    }
}
