using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using UiPath.Excel;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Activities.Services;
using System.Activities.Expressions;
using System.Activities;
using System.Activities.Presentation.Model;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

internal static class ExcelOptionsHelpers
{
    /// <summary>
    /// Extracts workbook path, password and edit password options from given <paramref name="context"/>.
    /// </summary>
    /// <param name="context">Current autocomplete context.</param>
    /// <param name="workbookOptions">The extracted workbook options.</param>
    /// <param name="isTemplateFile">Whether the file path refers to a template file.</param>
    /// <param name="askForTemplate">Whether to ask the user to select a template file if none is detected.</param>
    /// <returns>Whether workbook options could be retrieved from the given context.</returns>
    /// <exception cref="NotSupportedException">The dictionary does not contain the required keys.</exception>
    public static bool ExtractWorkbookOptions(IReadOnlyDictionary<string, object> context, out SimpleWorkbookFileOptions workbookOptions, out bool isTemplateFile, bool askForTemplate = false)
    {
        // A missing data source key is a caller error, unlike a key present with a null value,
        // which returns false below.
        if (context == null || !context.ContainsKey(AutoCompleteService.ContextKeys.DataSource))
        {
            throw new NotSupportedException("Data source key is missing from the autocomplete context");
        }

        isTemplateFile = false;
        // Identity expander by default, so paths pass through unchanged when the context supplies
        // no expander function.
        var expanderFunc = (string s) => s;
        if (context.TryGetValue("StringExpanderFunction", out var expanderObj))
        {
            if (expanderObj is Func<string,string> func)
            {
                expanderFunc = func;
            }
        }

        if (context[AutoCompleteService.ContextKeys.DataSource] == null)
        {
            workbookOptions = null;
            return false;
        }

        // Only card and dictionary sources can yield options; other known sources throw, and
        // ForEachSheetX throws ContextNotSupportedException so callers can tell it apart.
        switch (context[AutoCompleteService.ContextKeys.DataSource])
        {
            case ExcelApplicationCard card:
                if (ExtractWorkbookOptionFromExcelCard(card, ExtractExcelCardDesigner(context), expanderFunc, askForTemplate, out isTemplateFile) is { } workbookOptionFromExcelCard)
                {
                    workbookOptions = workbookOptionFromExcelCard;
                    return true;
                }

                break;
            case Dictionary<string, string> dictionary:
                if (ExtractWorkbookOptionFromDictionary(dictionary, expanderFunc) is { } workbookOptionDictionaryResult)
                {
                    workbookOptions = workbookOptionDictionaryResult;
                    return true;
                }

                break;
            case ExcelForEachRow:
            case ExcelForEachRowX:
                throw new NotSupportedException(Resources.ExcelForEachUnsupportedDataSource);
            case ForEachSheetX:
                throw new ContextNotSupportedException($"Invalid context type {context[AutoCompleteService.ContextKeys.DataSource]?.GetType()}");
            default:
                throw new NotSupportedException($"Invalid context type {context[AutoCompleteService.ContextKeys.DataSource]?.GetType()}");
        }

        workbookOptions = null;
        return false;
    }

    /// <summary>
    /// Attempts to extract workbook path, password and edit password options from given <paramref name="context"/>.
    /// </summary>
    /// <param name="context">Current autocomplete context.</param>
    /// <param name="workbookOptions">The extracted workbook options.</param>
    /// <param name="isTemplateFile">Whether the file path refers to a template file.</param>
    /// <param name="askForTemplate">Whether to ask the user to select a template file if none is detected.</param>
    /// <returns>Whether the workbook options could be retrieved from the current context.</returns>
    public static bool TryExtractWorkbookOptions(IReadOnlyDictionary<string, object> context, out SimpleWorkbookFileOptions workbookOptions, out bool isTemplateFile, bool askForTemplate)
    {
        // Swallows only NotSupportedException; any other exception from extraction still
        // propagates.
        isTemplateFile = false;
        try
        {
            return ExtractWorkbookOptions(context, out workbookOptions, out isTemplateFile, askForTemplate);
        }
        catch (NotSupportedException)
        {
            workbookOptions = null;
            return false;
        }
    }

    /// <summary>
    /// Extracts expression selection from given <paramref name="context"/>.
    /// </summary>
    /// <param name="context">Current autocomplete context.</param>
    /// <param name="tokenizedExpression">Tokenized expression currently selected or null if there is no selection.</param>
    /// <returns>Whether a valid expression selection can be extracted from the current context.</returns>
    /// <exception cref="NotSupportedException">The required keys are missing from the context.</exception>
    public static bool ExtractExpressionSelection(this IReadOnlyDictionary<string, object> context, out UiPathExpression tokenizedExpression)
    {
        // A null selection returns false, but a non-null value of the wrong type throws.
        if (context == null || !context.ContainsKey(AutoCompleteService.ContextKeys.SelectionExpression))
        {
            throw new NotSupportedException("SelectionExpression key is missing from the context");
        }

        var selectionExpression = context[AutoCompleteService.ContextKeys.SelectionExpression];
        if (selectionExpression == null)
        {
            tokenizedExpression = null;
            return false;
        }

        tokenizedExpression = selectionExpression as UiPathExpression;
        if (tokenizedExpression is null)
        {
            throw new NotSupportedException("SelectionExpression is not a UiPathExpression");
        }

        var expressionTokens = tokenizedExpression.GetTokens();
        if (expressionTokens == null)
        {
            return false;
        }

        // A selection with no tokens counts as no selection.
        return expressionTokens.Any();
    }

    /// <summary>
    /// The secondary linked value must be a bool when present; any other non-null type throws on
    /// the cast.
    /// </summary>
    public static bool HasHeaders(this Dictionary<string, object> context)
    {
        var hasHeaders = false;

        context.TryGetValue(AutoCompleteService.ContextKeys.SecondaryLinkedPropertyValue, out var secondaryValue);
        if (secondaryValue != null)
        {
            hasHeaders = (bool)secondaryValue;
        }

        return hasHeaders;
    }

    /// <summary>
    /// Whether the options are asked for inside a loop over rows (the studio's loop flag); false when the
    /// context doesn't say.
    /// </summary>
    public static bool IsLoop(this Dictionary<string, object> context)
    {
        return context != null
            && context.TryGetValue(AutoCompleteService.ContextKeys.IsLoop, out var isLoop)
            && isLoop is true;
    }

    /// <summary>
    /// Whether the property being edited (the context's model property) is an input argument.
    /// </summary>
    public static bool TargetPropertyIsInArgument(this Dictionary<string, object> context)
    {
        return context != null
            && context.TryGetValue(AutoCompleteService.ContextKeys.ModelPropertyKey, out var property)
            && property is ModelProperty modelProperty
            && typeof(InArgument).IsAssignableFrom(modelProperty.PropertyType);
    }

    private static SimpleWorkbookFileOptions ExtractWorkbookOptionFromExcelCard(ExcelApplicationCard excelCard, IExcelApplicationCardDesigner excelCardDesigner, Func<string, string> expanderFunc, bool askForTemplate, out bool isTemplateFile)
    {
        isTemplateFile = false;
        string filePath;
        // Template mode reads TemplatePath; otherwise WorkbookPath is used, and an unresolvable
        // expression leaves filePath null.
        if (excelCard.UseTemplate)
        {
            isTemplateFile = true;
            if (!GetPropertyFromExcelCard(excelCard, card => card.TemplatePath?.Expression, expanderFunc, out filePath))
            {
                return null;
            }
        }
        else if (GetPropertyFromExcelCard(excelCard, card => card.WorkbookPath?.Expression, expanderFunc, out filePath))
        {
            isTemplateFile = false;
        }

        if (filePath == null)
        {
            // With no path, the user may be asked to pick a template in the card designer; the
            // template path is then read again.
            if (askForTemplate && excelCardDesigner != null && excelCardDesigner.SelectTemplate()
                && GetPropertyFromExcelCard(excelCard, card => card.TemplatePath?.Expression, expanderFunc, out filePath))
            {
                isTemplateFile = true;
            }
            else
            {
                return null;
            }
        }

        // Passwords get no expander, so only literal values are kept; expressions leave them null.
        GetPropertyFromExcelCard(excelCard, card => card.Password?.Expression, null, out var password);
        GetPropertyFromExcelCard(excelCard, card => card.EditPassword?.Expression, null, out var editPassword);

        // A path with no extension is treated as an xlsx workbook, e.g. "Report" becomes
        // "Report.xlsx".
        if (!Path.HasExtension(filePath)) 
        {
            filePath += ".xlsx";
        }

        return new SimpleWorkbookFileOptions { FilePath = filePath, Password = password, EditPassword = editPassword };
    }

    private static SimpleWorkbookFileOptions ExtractWorkbookOptionFromDictionary(Dictionary<string, string> dictionary, Func<string, string> expanderFunc)
    {
        // The dictionary must also hold a "Password" key when "WorkbookPath" is present, or the
        // indexer throws.
        return dictionary?.ContainsKey("WorkbookPath") == true 
            ? new SimpleWorkbookFileOptions { FilePath = expanderFunc(dictionary["WorkbookPath"]), Password = dictionary["Password"] } 
            : null;
    }

    private static bool GetPropertyFromExcelCard(ExcelApplicationCard card,
        Func<ExcelApplicationCard, Activity<string>> propertyExpressionFunc, Func<string, string> expanderFunc, out string value)
    {
        // An unset property counts as success with a null value; callers tell the two apart by
        // checking the value.
        value = null;
        var expression = propertyExpressionFunc(card);
        if (expression == null)
        {
            return true;
        }

        if (expression is Literal<string> literalExpression)
        {
            value = literalExpression.Value;
            return true;
        }

        // Only the expression class matching the project language is read; any other expression
        // gives null text and returns false.
        var expressionText = ArgumentFactoryHelper.ProjectLanguage == Language.VisualBasic
            ? (expression as Microsoft.VisualBasic.Activities.VisualBasicValue<string>)?.ExpressionText
            : (expression as Microsoft.CSharp.Activities.CSharpValue<string>)?.ExpressionText;
        if (!string.IsNullOrEmpty(expressionText) && expanderFunc != null)
        {
            var result = expanderFunc(expressionText);
            // The expansion only counts if it changed the text, so an expression the expander
            // cannot resolve is rejected.
            if (result != expressionText)
            {
                value = result;
                return true;
            }
        }

        return false;
    }

    private static IExcelApplicationCardDesigner ExtractExcelCardDesigner(IReadOnlyDictionary<string, object> context)
    {
        if (context.TryGetValue("DataSourceModelItem", out var dataSourceModel))
        {
            if (dataSourceModel is ModelItem modelItem)
            {
                return modelItem.View as IExcelApplicationCardDesigner;
            }
        }

        return null;
    }
}
