/*
 * Declares two-way translation between ExcelNamedItem values and expression text in the language
 * it exposes, with an optional sheet selector and optional expression parameters.
 */
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Excel.Activities.Design.Business
{
    internal interface IExcelExpressionTranslator
    {
        Shared.Activities.Services.Language ExpressionLanguage { get; }
        
        string ToExpression(ExcelNamedItem excelNamedItem, bool addSheetSelector = true);

        ExcelNamedItem FromExpression(UiPathExpression tokenizedExpression, bool allowExpressionParams = false);
    }
}
