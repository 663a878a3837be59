/*
 * Converts between ExcelNamedItem descriptions and expression text in the configured language, in
 * both directions. ToExpression passes the item's sheet, name or address to a language-specific
 * builder and returns the built string. FromExpression reads a parsed expression's tokens as a
 * queue. It drops the leading root identifier, then has DequeueAndFillItem consume one member
 * access and its argument at a time, moving the shared item through a state machine keyed on its
 * Type. Any exception while parsing is traced as a warning and makes the whole result null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Business;

internal sealed class ExcelExpressionTranslator : IExcelExpressionTranslator
{
    /// <summary>
    /// Language passed to ExcelBuilderFactory on every ToExpression call; it is fixed for the
    /// translator's lifetime.
    /// </summary>
    private readonly Language _expressionLanguage;

    public ExcelExpressionTranslator(Language expressionLanguage)
    {
        _expressionLanguage = expressionLanguage;
    }

    public Language ExpressionLanguage => _expressionLanguage;

    public string ToExpression(ExcelNamedItem excelNamedItem, bool addSheetSelector = true)
    {
        // These types are written without a sheet prefix. The Selected variants, and any other
        // type not listed here, get the sheet selector emitted first.
        bool ShouldAlwaysIgnoreSheetSelector(ExcelNamedItem ni)
        {
            return ni.Type == ExcelNamedItemType.Table || ni.Type == ExcelNamedItemType.Sheet ||
                   ni.Type == ExcelNamedItemType.Cell || ni.Type == ExcelNamedItemType.Range ||
                   ni.Type == ExcelNamedItemType.PivotTable || ni.Type == ExcelNamedItemType.Chart;
        }

        // A fresh builder is created per call, so no state carries over between conversions.
        IExcelExpressionBuilder builder = ExcelBuilderFactory.Create(_expressionLanguage, null);

        // For example, a SelectedRange on sheet "Data" with address "A1:B2" emits the Data sheet
        // selector and then the range, whereas a plain Range emits only the range.
        if (addSheetSelector && !ShouldAlwaysIgnoreSheetSelector(excelNamedItem))
        {
            builder.Sheet(excelNamedItem.Sheet);
        }

        switch (excelNamedItem.Type)
        {
            case ExcelNamedItemType.Sheet:
                builder.Sheet(excelNamedItem.Name);
                break;
            case ExcelNamedItemType.Cell:
            case ExcelNamedItemType.SelectedCell:
                // Name takes precedence over Address: an item with a null Name and Address "B3"
                // produces a cell access on "B3".
                builder.Cell(excelNamedItem.Name ?? excelNamedItem.Address);
                break;
            case ExcelNamedItemType.Range:
            case ExcelNamedItemType.SelectedRange:
                builder.Range(excelNamedItem.Name ?? excelNamedItem.Address);
                break;
            case ExcelNamedItemType.Table:
                builder.Table(excelNamedItem.Name);
                break;
            case ExcelNamedItemType.PivotTable:
            case ExcelNamedItemType.SelectedPivotTable:
                builder.PivotTable(excelNamedItem.Name);
                break;
            case ExcelNamedItemType.SelectedColumn:
                // Clear discards the sheet selector added above, so the column access is built
                // without a sheet prefix.
                builder.Clear();
                // A named column is preferred; without a name, the numeric Index is used.
                if (excelNamedItem.Name != null)
                {
                    builder.Column(excelNamedItem.Name);
                }
                else
                {
                    builder.ColumnByIndex(excelNamedItem.Index);
                }
                break;
            case ExcelNamedItemType.SelectedRow:
                // Also discards the sheet selector and emits an access by Index only.
                builder.Clear();
                builder.ColumnByIndex(excelNamedItem.Index);
                break;
            case ExcelNamedItemType.Chart:
            case ExcelNamedItemType.SelectedChart:
                builder.Chart(excelNamedItem.Name);
                break;
            default:
                // Reached for any type not listed, such as SelectedSheet, ActiveCell, ActiveRange
                // or RowCount, so those cannot be turned back into text here.
                throw new NotSupportedException($"Unknown Excel Named Item type: {excelNamedItem.Type}");
        }

        return builder.BuildAndReset();
    }

    public ExcelNamedItem FromExpression(UiPathExpression tokenizedExpression, bool allowExpressionParams = false)
    {
        // A null or empty token stream, or one that does not start with an identifier, yields null
        // rather than an exception.
        if (tokenizedExpression == null)
        {
            return null;
        }

        ExcelNamedItem included = new ExcelNamedItem();
        Queue<FlatExpressionToken> tokens = new Queue<FlatExpressionToken>(tokenizedExpression.GetTokens());
        if (tokens.Count == 0)
        {
            return null;
        }

        // The leading identifier is the object the member chain hangs off. It is discarded; only
        // the members after it describe the item.
        if (tokens.Dequeue().Type != TokenType.Identifier)
        {
            return null;
        }

        // Consumes the argument of the member just read and stores it through two setters. A
        // string literal fills only the literal. A format expression that resolves to a string
        // fills both, with the expression set to the whole raw text. With allowExpressionParams,
        // the argument's source text is cut out of the raw expression and only the expression is
        // set.
        void DequeueParamAndSet(int currentTokenDepth, string fullExpression, Queue<FlatExpressionToken> tokenQueue, bool allowExpressionParams, Action<string> literalSetter, Action<string> exprSetter)
        {
            FlatExpressionToken arg = tokenQueue.Dequeue();
            if (arg.Type == TokenType.String)
            {
                literalSetter(arg.StringRepresentation);
                exprSetter(null);
            }
            else if (!allowExpressionParams)
            {
                if (!NewLineExpressionParser.TryExtractStringFromFormatExpression(arg, tokenQueue, out var str))
                {
                    throw new InvalidOperationException($"Expected a token of type {TokenType.String} but got {arg.Type} instead for value {arg.StringRepresentation}");
                }
                literalSetter(str);
                exprSetter(fullExpression);
            }
            else
            {
                // StartPos is read by reflection from the token's runtime type; if that type has
                // no such int property, the parse fails.
                int? num = arg?.GetType().GetProperty("StartPos")?.GetValue(arg) as int?;
                if (!num.HasValue)
                {
                    throw new InvalidOperationException("Could not read sub-expression. Token StartPos and EndPos not supported by contract");
                }
                // Skips the tokens nested inside the argument (those deeper than the member that
                // owns it), leaving the queue at the next member access or empty.
                while (tokenQueue.Any())
                {
                    FlatExpressionToken peek = tokenQueue.Peek();
                    if (peek.DepthLevel <= currentTokenDepth)
                    {
                        break;
                    }
                    tokenQueue.Dequeue();
                }
                // End of the argument text: with nothing left, it is the last index, which drops
                // the closing parenthesis; otherwise it is the next token's StartPos minus 2,
                // dropping the ")." before it. For wb.Sheet(name), of length 14, an argument
                // starting at 9 with an empty queue gives end 13 and Substring(9, 4) = "name".
                int? num2 = ((tokenQueue.Count == 0) ? new int?(fullExpression.Length - 1) : (((tokenQueue.Peek()?.GetType().GetProperty("StartPos")?.GetValue(tokenQueue.Peek()) as int?) ?? throw new InvalidOperationException("Could not read sub-expression. Token StartPos and EndPos not supported by contract")) - 2));
                string text = fullExpression.Substring(num.Value, (num2 ?? throw new InvalidOperationException("Could not read sub-expression. Token StartPos and EndPos not supported by contract")) - num.Value);
                // A zero-length slice means no argument text was found, and it is rejected.
                if (text.Length == 0)
                {
                    throw new InvalidOperationException("Sub-expression is empty. Method or Indexer call with parameter expected");
                }
                exprSetter(text);
                literalSetter(null);
            }
        }

        // Typed dequeue on the shared queue. A wrong token type or an empty queue both throw
        // InvalidOperationException, which the outer loop turns into a null result.
        FlatExpressionToken Dequeue(TokenType type)
        {
            FlatExpressionToken flatExpressionToken = tokens.Dequeue();
            if (flatExpressionToken.Type != type)
            {
                throw new InvalidOperationException($"Expected a token of type {type} but got {flatExpressionToken.Type} instead for value {flatExpressionToken.StringRepresentation}");
            }
            return flatExpressionToken;
        }

        // Reads one member name and applies it to the shared item. Each case is guarded on the
        // item's current Type, so the same name can mean different things depending on what came
        // before. A name in the wrong position falls to the default and fails the parse.
        void DequeueAndFillItem(ExcelNamedItem item, Queue<FlatExpressionToken> tokens, string rawExpression)
        {
            FlatExpressionToken tIdentifier = Dequeue(TokenType.Identifier);
            switch (tIdentifier.StringRepresentation)
            {
                // SelectedSheet takes no argument. It sets Sheet to the literal text
                // "SelectedSheet" so that later Range, Cell, PivotTable or Chart members can chain
                // off it.
                case "SelectedSheet" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Sheet = "SelectedSheet";
                    included.Type = ExcelNamedItemType.SelectedSheet;
                    return;
                // ByField and ByIndex start a column or row selection. ByIndex parses its literal
                // with Convert.ToInt32, so a non-numeric literal throws and the parse returns
                // null. In expression mode the literal setter receives null, and Index becomes 0.
                case "ByField" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.SelectedColumn;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                case "ByIndex" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.SelectedRow;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Index = Convert.ToInt32(s);
                    }, delegate(string s)
                    {
                        included.IndexExpr = s;
                    });
                    return;
                case "Sheet" when included.Type == ExcelNamedItemType.Not_Defined:
                    {
                        // The sheet name goes into both Name and Sheet, so a chained member that
                        // later overwrites Name still leaves the sheet in Sheet.
                        included.Type = ExcelNamedItemType.Sheet;
                        string text = ((tIdentifier.Type != TokenType.String) ? null : tIdentifier.ArgumentExpressions?.FirstOrDefault()) ?? rawExpression;
                        DequeueParamAndSet(tIdentifier.DepthLevel, text, tokens, allowExpressionParams, delegate(string s)
                        {
                            included.Name = s;
                            included.Sheet = s;
                        }, delegate(string s)
                        {
                            included.NameExpr = s;
                            included.SheetExpr = s;
                        });
                        return;
                    }
                // Chained form: after wb.Sheet("S1").Range("A1:B2") the item is a SelectedRange
                // with Sheet "S1" and with Name and Address "A1:B2". The Not_Defined case below
                // handles a range with no sheet in front.
                case "Range" when included.Type == ExcelNamedItemType.Sheet || included.Type == ExcelNamedItemType.SelectedSheet:
                    included.Type = ExcelNamedItemType.SelectedRange;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                        included.Address = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                        included.AddressExpr = s;
                    });
                    return;
                case "Range" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.Range;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                        included.Address = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                        included.AddressExpr = s;
                    });
                    return;
                case "Cell" when included.Type == ExcelNamedItemType.Sheet || included.Type == ExcelNamedItemType.SelectedSheet:
                    included.Type = ExcelNamedItemType.SelectedCell;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                        included.Address = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                        included.AddressExpr = s;
                    });
                    return;
                case "Cell" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.Cell;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                        included.Address = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                        included.AddressExpr = s;
                    });
                    return;
                // Tables have only the unchained form; Table after Sheet falls to the default and
                // fails.
                case "Table" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.Table;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                case "PivotTable" when included.Type == ExcelNamedItemType.Sheet || included.Type == ExcelNamedItemType.SelectedSheet:
                    included.Type = ExcelNamedItemType.SelectedPivotTable;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                case "PivotTable" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.PivotTable;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                // Without a preceding sheet, SelectedRange and SelectedCell name the active range
                // or cell and consume no argument.
                case "SelectedRange" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.ActiveRange;
                    return;
                case "SelectedCell" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.ActiveCell;
                    return;
                case "Chart" when included.Type == ExcelNamedItemType.Sheet || included.Type == ExcelNamedItemType.SelectedSheet:
                    included.Type = ExcelNamedItemType.SelectedChart;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                case "Chart" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.Chart;
                    DequeueParamAndSet(tIdentifier.DepthLevel, rawExpression, tokens, allowExpressionParams, delegate(string s)
                    {
                        included.Name = s;
                    }, delegate(string s)
                    {
                        included.NameExpr = s;
                    });
                    return;
                // Value accessors end the chain without changing the item. They are accepted only
                // after a single-cell item, or, for the DataTable ones, after a multi-cell item or
                // at the very start.
                case "ToString" when included.IsSingleCell():
                case "StringValue" when included.IsSingleCell():
                case "Int32Value" when included.IsSingleCell():
                case "BooleanValue" when included.IsSingleCell():
                case "DoubleValue" when included.IsSingleCell():
                case "DecimalValue" when included.IsSingleCell():
                case "DateTimeValue" when included.IsSingleCell():
                case "TimeSpanValue" when included.IsSingleCell():
                case "DataTableOutValue" when included.IsMultiCell() || included.Type == ExcelNamedItemType.Not_Defined:
                case "DataTableValue" when included.IsMultiCell() || included.Type == ExcelNamedItemType.Not_Defined:
                    if (tIdentifier.Type != TokenType.Identifier)
                    {
                        throw new InvalidOperationException($"Token of type {tIdentifier.Type}, but not and identifier");
                    }
                    break;
                // RowCount keeps the previous type in SubPropertyOfType and its own name in
                // SubPropertyName before switching Type, so the underlying range kind is kept.
                case "RowCount" when tIdentifier.Type == TokenType.Identifier && included.IsMultiCell():
                    included.SubPropertyOfType = included.Type;
                    included.SubPropertyName = tIdentifier.StringRepresentation;
                    included.Type = ExcelNamedItemType.RowCount;
                    break;
                // Name is set to a resource string rather than read from the expression.
                case "AllPivotTables" when included.Type == ExcelNamedItemType.Not_Defined:
                    included.Type = ExcelNamedItemType.RefreshPivotTablesCollection;
                    included.Name = UiPath_Excel_Activities_Design.ExcelAutoCompleteOption_RefreshAllPivotTables;
                    break;
                // Also reached when a known name appears in the wrong state, such as a second
                // Sheet, or a Range after a Range.
                default:
                    throw new InvalidOperationException($"Unexpected token encountered with type {tIdentifier.Type} and value {tIdentifier.StringRepresentation}");
            }
        }

        // At least one member must follow the root identifier, because on an empty queue the first
        // Dequeue throws; an expression holding only the root identifier therefore returns null.
        do
        {
            try
            {
                DequeueAndFillItem(included, tokens, tokenizedExpression.RawExpression);
            }
            catch (Exception value)
            {
                Trace.TraceWarning(value.ToString());
                return null;
            }
        }
        while (tokens.Any());

        return included;
    }
}
