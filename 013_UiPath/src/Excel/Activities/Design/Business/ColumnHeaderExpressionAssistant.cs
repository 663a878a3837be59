/*
 * Base class for expression assistants that offer column-header names. A subclass names the
 * activity type it serves and the property to link. GetSymbol returns that property name only when
 * the context object is exactly that type and the requested type is string. Both CanOpen overloads
 * come down to GetSymbol returning a non-null value.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

internal abstract class ColumnHeaderExpressionAssistant : BaseExpressionAssistant
{
    public override string Category { get; } = "Excel/Select/ColumnName";
    public override Type SymbolType { get; } = typeof(ExcelColumnHeaderNamesDummyType);

    protected abstract Type AssociatedType { get; }

    public override string GetSymbol(object? context, Type type)
    {
        // The match is exact, so a subclass of AssociatedType does not qualify, and a null context
        // fails.
        if(context?.GetType() == AssociatedType && type == typeof(string))
            return LinkPropertyName;
        return null;
    }

    public override bool CanOpen(object? context, Type type)
    {
        return GetSymbol(context, type) != null;
    }

    public override bool CanOpen(Dictionary<string, object?> dictionaryContext)
    {
        // A missing or non-Type inner property type becomes null, which fails the string check and
        // returns false.
        return CanOpen(dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.DataSource),
            dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.InnerPropertyType) as Type);
    }
}
