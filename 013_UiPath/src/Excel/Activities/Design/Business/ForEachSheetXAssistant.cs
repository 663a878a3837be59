using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

/// <summary>
/// Suggests the current-sheet variable inside for-each-sheet scopes.
/// </summary>
internal class ForEachSheetXAssistant : BaseExpressionAssistant
{
    private readonly ForEachSheetXDescriptor _scope = new ForEachSheetXDescriptor();

    public override string Category { get; } = "Excel/ForEach/Sheet";

    public override Type SymbolType { get; } = typeof(WorksheetQuickHandle);

    public override string LinkPropertyName { get; } = nameof(ForEachSheetX.Workbook);

    public override string GetSymbol(object context, Type type)
    {
        if (context is ForEachSheetX scope && type.AreTypesCompatible(typeof(WorksheetQuickHandle)))
            return _scope.GetVariableName(scope);

        return null;
    }

    public override bool CanOpen(object? context, Type type)
    {
        return GetSymbol(context, type) != null;
    }

    public override bool CanOpen(Dictionary<string, object?> dictionaryContext)
    {
        return CanOpen(dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.DataSource),
            dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.InnerPropertyType) as Type);
    }
}
