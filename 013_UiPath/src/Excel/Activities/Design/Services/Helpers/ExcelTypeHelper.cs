/*
 * Type predicates for classifying autocomplete targets. A current-row type is the handle class or
 * its interface, and a column type is either that or the column-header placeholder type. A sheet
 * type is any type implementing ISheetRef.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

internal static class ExcelTypeHelper
{
    public static bool IsCurrentRowType(this Type type)
    {
        // Exact equality is used, so derived types never count and null gives false.
        return type == typeof(CurrentRowQuickHandle) || type == typeof(ICurrentRowQuickHandle);
    }

    public static bool IsColumnNameType(this Type type)
    {
        return type == typeof(ExcelColumnHeaderNamesDummyType);
    }

    public static bool IsColumnType(this Type type)
    {
        return IsCurrentRowType(type) || IsColumnNameType(type);
    }

    public static bool IsSheetType(this Type type)
    {
        if (type == null)
        {
            return false;
        }

        return typeof(ISheetRef).IsAssignableFrom(type);
    }
}
