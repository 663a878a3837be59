/*
 * Expression assistant for the current row inside Excel for-each-row activities. GetSymbol accepts
 * either ExcelForEachRowX or ExcelForEachRow as context. When the requested type is supported, it
 * asks one descriptor for the loop's variable name; anything else gives null. CanOpen is true
 * exactly when GetSymbol gives a symbol. The dictionary overload first unpacks the data source and
 * the inner property type.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

internal class ExcelForEachRowAssistant : BaseExpressionAssistant
{
    private readonly ExcelForEachRowXDescriptor _scope = new ExcelForEachRowXDescriptor();
    public override string Category { get; } = "Excel/ForEach/Row";
    public override Type SymbolType { get; } = typeof(CurrentRowQuickHandle);
    public override string LinkPropertyName { get; } = nameof(ExcelForEachRowX.Range);
    public override string LinkProperty2Name { get; } = nameof(ExcelForEachRowX.HasHeaders);

    public override string GetSymbol(object context, Type type)
    {
        if (context is ExcelForEachRowX scope && IsSupportedType(type))
            return _scope.GetVariableName(scope);

        // The same descriptor also handles the older ExcelForEachRow activity, so both activities
        // yield their variable name the same way.
        if (context is ExcelForEachRow obsoleteScope && IsSupportedType(type))
            return _scope.GetVariableName(obsoleteScope);
        
        return null;
    }

    public override bool CanOpen(object? context, Type type)
    {
        return GetSymbol(context, type) != null;
    }

    public override bool CanOpen(System.Collections.Generic.Dictionary<string, object?> dictionaryContext)
    {
        return CanOpen(dictionaryContext.GetValueOrDefault(UiPath.Activities.Contracts.Services.AutoCompleteService.ContextKeys.DataSource),
            dictionaryContext.GetValueOrDefault(UiPath.Activities.Contracts.Services.AutoCompleteService.ContextKeys.InnerPropertyType) as Type);
    }
    
    /// <summary>
    /// Accepts types compatible with ExcelValue or the row handle, types an int can be assigned to
    /// (object, for example), and types with a converter for int.
    /// </summary>
    private static bool IsSupportedType(Type type)
    {
        return type.AreTypesCompatible(typeof(ExcelValue))
               || type.AreTypesCompatible(typeof(CurrentRowQuickHandle))
               || type.IsAssignableFrom(typeof(int))
               || type.HasTypeConverterFor<int>();
    }
}
