/*
 * Lists the workbook's sheets as quoted string literals when the context marks the property as
 * accepting sheet names only. For each sheet item, the label is its name tagged as a worksheet,
 * and the expression is its sheet name wrapped in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;

namespace UiPath.Excel.Activities.Design.Services;

internal class SheetNameOptionsProvider : BaseOptionsProvider
{
    public SheetNameOptionsProvider(IExcelExpressionTranslator translator)
        : base(translator)
    { }

    public override bool ShouldApply(Type autocompleteType, Dictionary<string, object> context) =>
        ExcelAutoCompleteOptionsHelper.IsSheetNamesOnlyProperty(context);

    public override IEnumerable<ExcelAutoCompleteOption> ComputeOptions(ISimpleWorkbookFile workbook, UiPathExpression tokenizedExpression, Dictionary<string, object> context, int maxDepth, string memberName, object[] memberNameArguments)
    {
        //We don't want the member argument options when we want just the sheet
        if (!string.IsNullOrEmpty(memberName))
        {
            // Any non-empty memberName stops here with an empty list; a null or empty memberName
            // continues on to the sheet listing.
            return new List<ExcelAutoCompleteOption>();
        }

        return workbook.NamedItems.GetNamedItems()
           .Where(ni => ni.Type == ExcelNamedItemType.Sheet)
           .Select(ni => new ExcelAutoCompleteOption
           {
               Expression = "\"" + ni.Sheet + "\"",
               ExpressionType = typeof(string),
               IsAbsolute = true,
               Label = ni.Name + " [" + UiPath_Excel_Activities_Design.AutoCompleteOptionWorksheet + "]",
               IconBrushUri = ExcelIconsMapper.GetUriForIcon("ExcelSheetIcon")
           });
    }
}
