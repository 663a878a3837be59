/*
 * Decides whether a value of a proposed type can feed a requested type, delegating ExcelValue
 * conversions to its type converter.
 */
using System;
using System.Data;

namespace UiPath.Excel;

public static class ExcelTypesCompatibilityRules
{
    public static bool AreTypesCompatible(this Type? requestedType, Type proposedType)
    {
        // scenario: default sequence arguments
        if (requestedType == null)
            return true;

        // Object-typed targets are judged as if they asked for ExcelValue.
        if (requestedType == typeof(object))
            requestedType = typeof(ExcelValue);
        
        if (requestedType.IsAssignableFrom(proposedType))
            return true;

        if (proposedType == typeof(ExcelValue))
            return new ExcelValueTypeConverter().CanConvertTo(requestedType!);

        if (requestedType == typeof(ExcelValue))
            return new ExcelValueTypeConverter().CanConvertFrom(proposedType);

        // This last rule admits only DataTable targets fed by a worksheet handle, a current row or
        // a RangeValue type; for example, DataTable from CurrentRowQuickHandle gives true.
        return (proposedType == typeof(WorksheetQuickHandle)
                || proposedType == typeof(CurrentRowQuickHandle)
                || typeof(RangeValue).IsAssignableFrom(proposedType))
            && requestedType == typeof(DataTable);
    }

    /// <summary>
    /// True when any of the five Excel handle or value types fits the requested type.
    /// </summary>
    public static bool IsTypeCompatibleWithExcel(this Type requestedType)
    {
        return AreTypesCompatible(requestedType, typeof(ExcelValue))
               || AreTypesCompatible(requestedType, typeof(WorksheetQuickHandle))
               || AreTypesCompatible(requestedType, typeof(RangeValue))
               || AreTypesCompatible(requestedType, typeof(WorkbookQuickHandle))
               || AreTypesCompatible(requestedType, typeof(ChartQuickHandle));
    }
}
