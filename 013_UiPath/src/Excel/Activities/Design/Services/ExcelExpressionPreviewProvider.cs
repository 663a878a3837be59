/*
 * Builds a short text preview and an icon for an Excel expression, but only when the first token's
 * type is a workbook handle, a sheet reference or a current-row handle. GetPreviewFor splits the
 * expression into tokens. If the host's ExpressionToken has no ExpressionType property, it hands
 * the expression to the legacy provider. A lone identifier is shown as itself. Longer expressions
 * go through a lazily built translator into an ExcelNamedItem, which is formatted by item type.
 * Each part shown, such as a sheet, address or name, comes from either a literal value or its
 * source sub-expression. A null result anywhere means no preview at all.
 */
using System;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelExpressionPreviewProvider : ExpressionPreviewProvider
    {
        /// <summary>
        /// With variable MyWb, sheet Sheet1 and address A1 this gives "[MyWb] Sheet1!A1". The
        /// dynamic format drops the sheet ("[MyWb]!A1"), and the generic one shows a single part
        /// ("[MyWb] Sheet1").
        /// </summary>
        private const string SheetObjectPreviewFormat = "[{0}] {1}!{2}";
        private const string DynamicSheetObjectPreviewFormat = "[{0}]!{1}";
        private const string GenericPreviewFormat = "[{0}] {1}";

        /// <summary>
        /// Lazy, so the translator is only built when a multi-token expression is first translated.
        /// With the parameterless constructor, the project's expression language is read from the
        /// Studio API registry at that moment, not at construction.
        /// </summary>
        private readonly Lazy<IExcelExpressionTranslator> _expressionTranslatorLazy;
        private readonly bool _fallbackToLegacyProvider;
        private readonly bool _allowSubExpressions;

        /// <summary>
        /// Default setup: falls back to the legacy provider on older hosts and lets the translator
        /// look inside parenthesised sub-expressions.
        /// </summary>
        public ExcelExpressionPreviewProvider()
        {
            _expressionTranslatorLazy = new Lazy<IExcelExpressionTranslator>(
                () => new ExcelExpressionTranslator(StudioApiRegistry
                    .GetApi<ProjectPropertiesApiRegistration>()
                    .ExpressionLanguage));

            _fallbackToLegacyProvider = true;
            _allowSubExpressions = true;
        }

        /// <summary>
        /// Lets the caller fix the expression language and turn off the legacy fallback or
        /// sub-expression support.
        /// </summary>
        public ExcelExpressionPreviewProvider(
            Language expressionLanguage,
            bool fallbackToLegacyProvider,
            bool allowSubExpressions)
        {
            _expressionTranslatorLazy = new Lazy<IExcelExpressionTranslator>(() => new ExcelExpressionTranslator(expressionLanguage));
            _fallbackToLegacyProvider = fallbackToLegacyProvider;
            _allowSubExpressions = allowSubExpressions;
        }

        /// <summary>
        /// Returning null means "show no preview"; every path that cannot resolve something ends
        /// this way.
        /// </summary>
        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            var tokens = expression.GetTokens().ToArray();

            if (tokens.Length == 0)
            {
                return null;
            }

            // The property is looked up by reflection at run time, so this class still loads on
            // hosts whose ExpressionToken type lacks it; there the typed checks below cannot run.
            if (typeof(ExpressionToken).GetProperty(nameof(ExpressionToken.ExpressionType)) == null)
            {
                // this version of Studio doesn't support ExpressionType on ExpressionToken, therefore we cannot continue
                if (!_fallbackToLegacyProvider)
                {
                    return null;
                }

                // The legacy provider is given a delegate that returns true.
                return new LegacyExcelExpressionPreviewProvider(() => true).GetPreviewFor(expression);
            }

            FlatExpressionToken mainExpressionToken = tokens[0];

            // this is a custom expression that isn't directly supported by Excel (e.g. "Math.Abs(MyWb)")
            if (!IsSupportedExpressionType(mainExpressionToken))
            {
                return null;
            }

            var result = new ExcelExpressionPreviewResult() { };

            // The first token's text is the variable name that heads every preview string.
            var variableName = mainExpressionToken.StringRepresentation;

            // this is a simple expression, just the variable by itself (e.g. "MyWb")
            if (tokens.Length == 1)
            {
                // For example, "MyWb" alone yields the preview "MyWb" with the default icon; a
                // lone literal or operator yields nothing.
                if (mainExpressionToken.Type != TokenType.Identifier)
                {
                    // on simple expressions, we support identifier tokens only
                    return null;
                }

                result.IconBrushUri = ExcelIconsMapper.GetDefaultIcon();
                result.Preview = variableName;
                return result;
            }

            // we have an expression that is more "inspectable" (e.g "MyWb.Worksheets[2]")
            var excelItem = TranslateExpression(expression, mainExpressionToken);
            if (excelItem is null)
            {
                return null;
            }

            // if the last expression is simply the workbook/sheet top-level object itself, don't render anything specialized
            if (excelItem.Type == ExcelNamedItemType.TopLevelObject)
            {
                result.IconBrushUri = ExcelIconsMapper.GetDefaultIcon();
                result.Preview = variableName;
                return result;
            }

            // SubPropertyOfType, when set, chooses the formatting branch instead of Type. The
            // helpers still test excelItem.Type itself to choose their dynamic formats.
            result.Preview = GetExcelItemPreview(variableName, excelItem.SubPropertyOfType ?? excelItem.Type, excelItem);
            if (result.Preview == null)
            {
                return null;
            }

            result.IconBrushUri = ExcelIconsMapper.GetIconFor(excelItem, true);

            return result;
        }

        /// <summary>
        /// Picks a formatter per item type. Types not listed leave the preview null before any
        /// sub-property suffix is added.
        /// </summary>
        private string GetExcelItemPreview(string variableName, ExcelNamedItemType mainExpressionType, ExcelNamedItem excelItem)
        {
            string preview = null;

            switch (mainExpressionType)
            {
                case ExcelNamedItemType.CellRange:
                case ExcelNamedItemType.DynamicCellRange:
                case ExcelNamedItemType.WorksheetCell:
                case ExcelNamedItemType.DynamicWorksheetCell:
                    preview = GetCellRangePreview(variableName, excelItem);
                    break;
                case ExcelNamedItemType.Worksheet:
                    var worksheetName = GetPreviewWithSubExpressions(excelItem, ni => ni.SheetExpr, ni => ni.Sheet)
                        ?.Replace(Environment.NewLine, ""); // name of the worksheet doesn't allow newlines
                    if (worksheetName != null)
                    {
                        preview = string.Format(GenericPreviewFormat, variableName, worksheetName);
                    }
                    break;
                case ExcelNamedItemType.Table:
                case ExcelNamedItemType.TemptableReference:
                case ExcelNamedItemType.DynamicTable:
                    // Shows the enum name rather than a table name, e.g. "[MyWb] DynamicTable".
                    preview = string.Format(GenericPreviewFormat, variableName, excelItem.Type.ToString());
                    break;
                case ExcelNamedItemType.Chart:
                case ExcelNamedItemType.Shape:
                    var objectName = GetPreviewWithSubExpressions(excelItem, ni => ni.NameExpr, ni => ni.Name);
                    if (objectName != null)
                    {
                        preview = string.Format(GenericPreviewFormat, variableName, objectName);
                    }
                    break;
                case ExcelNamedItemType.PivotTableExpression:
                case ExcelNamedItemType.DynamicPivotTableExpression:
                case ExcelNamedItemType.TablePivot:
                    preview = GetPivotTablePreview(variableName, excelItem);
                    break;
                case ExcelNamedItemType.TemptableColumn:
                    // Index is zero-based and is shown one-based. Index 0 displays "1", inserted
                    // into the localized default column name. When an IndexExpr exists, its
                    // sub-expression is used instead.
                    var columnName = GetPreviewWithSubExpressions(
                        excelItem,
                        ni => ni.IndexExpr,
                        ni => (excelItem.Index + 1).ToString());
                    if (columnName != null)
                    {
                        var defaultColumnName = string.Format(
                            UiPath_Excel_Activities_Design.AutoCompleteDefaultColumnName,
                            columnName);

                        preview = string.Format(GenericPreviewFormat, variableName, defaultColumnName);
                    }
                    break;
                case ExcelNamedItemType.ChartObjectExpr:
                case ExcelNamedItemType.DynamicChartObject:
                    preview = GetChartPreview(variableName, excelItem);
                    break;
            }

            preview = AddSubPropertyNameIfAny(excelItem, preview);

            return preview;
        }

        /// <summary>
        /// Unlike cells and charts, a pivot table whose sheet cannot be resolved still gets a
        /// preview: the generic "[var] name" form without the sheet.
        /// </summary>
        private string GetPivotTablePreview(string variableName, ExcelNamedItem excelItem)
        {
            var pivotTable =
                GetPreviewWithSubExpressions(excelItem, ni => ni.NameExpr, ni => ni.Name);
            if (pivotTable == null)
            {
                return null;
            }

            if (excelItem.Type == ExcelNamedItemType.DynamicPivotTableExpression)
            {
                return string.Format(DynamicSheetObjectPreviewFormat, variableName, pivotTable);
            }

            var sheetName =
                GetPreviewWithSubExpressions(excelItem, ni => ni.SheetExpr, ni => ni.Sheet)
                    ?.Replace(Environment.NewLine, ""); // name of the worksheet doesn't allow newlines
            if (sheetName == null)
            {
                return string.Format(GenericPreviewFormat, variableName, pivotTable);
            }

            return string.Format(SheetObjectPreviewFormat, variableName, sheetName, pivotTable);
        }

        /// <summary>
        /// Dynamic cells and ranges show only the address. Other cells and ranges need both address
        /// and sheet, and return null if either is missing.
        /// </summary>
        private string GetCellRangePreview(string variableName, ExcelNamedItem excelItem)
        {
            var cellAddess =
                GetPreviewWithSubExpressions(excelItem, ni => ni.AddressExpr, ni => ni.Address);
            if (cellAddess == null)
            {
                return null;
            }

            if (excelItem.Type == ExcelNamedItemType.DynamicCellRange
                || excelItem.Type == ExcelNamedItemType.DynamicWorksheetCell)
            {
                return string.Format(DynamicSheetObjectPreviewFormat, variableName, cellAddess);
            }

            var sheetName =
                GetPreviewWithSubExpressions(excelItem, ni => ni.SheetExpr, ni => ni.Sheet)
                    ?.Replace(Environment.NewLine, ""); // name of the worksheet doesn't allow newlines
            if (sheetName == null)
            {
                return null;
            }
            return string.Format(SheetObjectPreviewFormat, variableName, sheetName, cellAddess);
        }

        /// <summary>
        /// Adds " &gt; " plus the sub-property name to the preview, e.g. "[MyWb] Sheet1!A1 &gt; "
        /// followed by the name.
        /// </summary>
        private static string AddSubPropertyNameIfAny(ExcelNamedItem excelItem, string mainPreview)
        {
            if (excelItem.SubPropertyName != null)
            {
                mainPreview += " > " + excelItem.SubPropertyName;
            }
            return mainPreview;
        }

        /// <summary>
        /// Sub-expressions are requested only when the constructor allowed them and the token's
        /// runtime type has a StartPos property. That property is checked by reflection for host
        /// support. A null token takes the false branch.
        /// </summary>
        private ExcelNamedItem TranslateExpression(UiPathExpression expression, FlatExpressionToken variableToken)
        {
            return _allowSubExpressions && variableToken?.GetType().GetProperty("StartPos") != null
                ? _expressionTranslatorLazy.Value.FromExpression(expression, true) // consider subexpressions inside parentheses
                : _expressionTranslatorLazy.Value.FromExpression(expression, false); // cannot consider subexpressions inside parentheses
        }

        /// <summary>
        /// Same shape as the cell range preview: dynamic charts show "[var]!name", while others
        /// need a sheet or return null.
        /// </summary>
        private string GetChartPreview(string variableName, ExcelNamedItem excelItem)
        {
            var chartObject = GetPreviewWithSubExpressions(excelItem, ni => ni.NameExpr, ni => ni.Name);
            if (chartObject == null)
            {
                return null;
            }

            if (excelItem.Type == ExcelNamedItemType.DynamicChartObject)
            {
                return string.Format(DynamicSheetObjectPreviewFormat, variableName, chartObject);
            }

            var sheetName =
                GetPreviewWithSubExpressions(excelItem, ni => ni.SheetExpr, ni => ni.Sheet)
                    ?.Replace(Environment.NewLine, ""); // name of the worksheet doesn't allow newlines
            if (sheetName == null)
            {
                return null;
            }

            return string.Format(SheetObjectPreviewFormat, variableName, sheetName, chartObject);
        }

        /// <summary>
        /// Returns the literal value when no source expression was captured. Otherwise every
        /// ".Name" is removed, and a bare identifier is wrapped in brackets: "SheetVar.Name" gives
        /// "[SheetVar]". If dots, parentheses or brackets remain after checkIndex, the original
        /// expression is passed to NewLineExpressionParser. If that parser fails, the result is
        /// null.
        /// </summary>
        private string GetPreviewWithSubExpressions(
                ExcelNamedItem excelItem,
                Func<ExcelNamedItem, string> exprAccessor,
                Func<ExcelNamedItem, string> valueAccessor
            )
        {
            if (exprAccessor.Invoke(excelItem) == null)
            {
                return valueAccessor.Invoke(excelItem);
            }

            var exprWithoutName = exprAccessor.Invoke(excelItem).Replace(".Name", "");
            var checkIndex = 0;
            string processedName = null;

            // Moves checkIndex past a recognised Saved.Values call, so the call's own dots and
            // parentheses don't force the parser path.
            CheckAndProcessSavedValueExpression(exprWithoutName, ref checkIndex, ref processedName);

            if (exprWithoutName.IndexOfAny(new[] { '.', '(', '[', ']', ')' }, checkIndex) != -1)
            {
                if (NewLineExpressionParser.TryExtractPreviewFromExpression(exprAccessor.Invoke(excelItem), out var preview))
                {
                    return preview;
                }

                return null;
            }

            // A recognised Saved.Values key takes precedence over the raw text.
            return $"[{processedName ?? exprWithoutName}]";
        }

        /// <summary>
        /// Trace for `Saved.Values(Of String)("Key")`: `("` is found at 23 and the closing `")` at
        /// 28. Substring(25, 3) gives "Key", and checkIndex becomes 30, the string length, so the
        /// caller shows "[Key]". If either delimiter is missing, both ref values stay unchanged.
        /// </summary>
        private static void CheckAndProcessSavedValueExpression(string exprWithoutName, ref int checkIndex, ref string processedName)
        {
            if (exprWithoutName.StartsWith("Saved.Values(Of"))
            {
                var valueStartIndex = exprWithoutName.IndexOf("(\"");

                if (valueStartIndex <= 0)
                {
                    return;
                }

                var valueEndIndex = exprWithoutName.IndexOf("\")", valueStartIndex + 1);

                if (valueEndIndex <= 0)
                {
                    return;
                }

                processedName = exprWithoutName.Substring(valueStartIndex + 2, (valueEndIndex - valueStartIndex) - 2);

                checkIndex = valueEndIndex + 2;
            }
        }

        /// <summary>
        /// A token whose type could not be resolved gives a null ExpressionType and is rejected.
        /// Otherwise its type must implement one of the three handle or reference interfaces.
        /// </summary>
        private bool IsSupportedExpressionType(ExpressionToken firstToken)
        {
            if (firstToken.ExpressionType == null)
            {
                return false;
            }

            return typeof(IWorkbookQuickHandle).IsAssignableFrom(firstToken.ExpressionType)
                || typeof(ISheetRef).IsAssignableFrom(firstToken.ExpressionType)
                || typeof(ICurrentRowQuickHandle).IsAssignableFrom(firstToken.ExpressionType);
        }
    }
}
