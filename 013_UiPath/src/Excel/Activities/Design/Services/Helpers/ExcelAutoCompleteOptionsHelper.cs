/*
 * Helpers for the Excel autocomplete service. One maps the preview option to a workbook connection
 * type. Three check whether the ModelProperty stored under "ModelPropertyKey" in the context
 * carries a given attribute info key. Each check returns false for a null context, a missing key,
 * or a value that is not a ModelProperty.
 */
using System.Collections.Generic;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Business;
using UiPath.Excel;
using System.Linq;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

internal static class ExcelAutoCompleteOptionsHelper
{
    internal static WorkbookFileConnectionType ConvertToWorkbookConnectionType(ExcelAutoCompleteOptions previewType)
    {
        switch (previewType)
        {
            case ExcelAutoCompleteOptions.UseXmlFile:
                return WorkbookFileConnectionType.XmlOnly;
            case ExcelAutoCompleteOptions.UseExcelInstance:
                return WorkbookFileConnectionType.InteropOnly;
            default:
                // Any other option falls back to the enum's default (zero) value.
                return default;
        }
    }

    internal static bool IsSheetNamesOnlyProperty(Dictionary<string, object> context)
    {
        if (context == null)
        {
            return false;
        }

        if (context.TryGetValue("ModelPropertyKey", out var propertyKey))
        {
            if (propertyKey is ModelProperty property)
            {
                // True when at least one info entry exists for the show-sheet-names-only key.
                return property.GetInfoFromAttribute("ExcelAutoCompleteService:ShowSheetNamesOnly").Any();
            }
        }

        return false;
    }

    internal static bool IsRefreshAllPivotTablesProperty(Dictionary<string, object> context)
    {
        if (context == null)
        {
            return false;
        }

        if (context.TryGetValue("ModelPropertyKey", out var propertyKey))
        {
            if (propertyKey is ModelProperty property)
            {
                // Same check as the sheet-names one, for the refresh-all-pivot-tables key.
                return property.GetInfoFromAttribute("ExcelAutoCompleteService:RefreshAllPivotTables").Any();
            }
        }

        return false;
    }

    internal static bool IsFilterPivotTableColumnNameProperty(Dictionary<string, object> context)
    {
        if (context == null)
        {
            return false;
        }

        if (context.TryGetValue("ModelPropertyKey", out var propertyKey))
        {
            if (propertyKey is ModelProperty property)
            {
                // Same check again, for the pivot-table column-name filter key.
                return property.GetInfoFromAttribute("ExcelAutoCompleteService:FilterPivotTableColumnName").Any();
            }
        }

        return false;
    }
}
