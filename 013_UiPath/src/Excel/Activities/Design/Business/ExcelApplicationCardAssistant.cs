/*
 * Expression assistant for Excel application cards. When the requested type passes the Excel
 * compatibility rule and the context is an ExcelApplicationCard, GetSymbol returns the card's
 * variable name from a descriptor; otherwise it returns null. CanOpen checks the same two
 * conditions directly. The dictionary overload pulls the data source and inner property type out
 * of the dictionary before delegating.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

internal class ExcelApplicationCardAssistant : BaseExpressionAssistant
{
    /// <summary>
    /// One descriptor per assistant instance, reused by every GetSymbol call.
    /// </summary>
    private readonly ExcelApplicationCardDescriptor _cardDescriptor = new ExcelApplicationCardDescriptor();
    public override string Category { get; } = "Excel/Select";
    public override Type SymbolType { get; } = typeof(IWorkbookQuickHandle);
    public override string IconBrushUri { get; } = ExcelIconsMapper.GetUriForIcon("ExcelApplicationCardIcon");

    public override string? GetSymbol(object? context, Type type)
    {
        if (ExcelTypesCompatibilityRules.IsTypeCompatibleWithExcel(type) && context is ExcelApplicationCard card)
        {
            return _cardDescriptor.GetVariableName(card);
        }

        return null;
    }

    public override bool CanOpen(object? context, Type type)
    {
        // The type is checked before the context, and a null context fails the pattern test below.
        if (!ExcelTypesCompatibilityRules.IsTypeCompatibleWithExcel(type))
            return false;

        if (!(context is ExcelApplicationCard))
            return false;

        return true;
    }

    public override bool CanOpen(System.Collections.Generic.Dictionary<string, object?> dictionaryContext)
    {
        return CanOpen(dictionaryContext.GetValueOrDefault(UiPath.Activities.Contracts.Services.AutoCompleteService.ContextKeys.DataSource),
            dictionaryContext.GetValueOrDefault(UiPath.Activities.Contracts.Services.AutoCompleteService.ContextKeys.InnerPropertyType) as Type);
    }

    public override string LinkPropertyName { get; }
}
