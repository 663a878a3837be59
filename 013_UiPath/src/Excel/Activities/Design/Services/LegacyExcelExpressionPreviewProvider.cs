/*
 * Builds a short preview label and icon for Excel quick-handle expressions such as a workbook
 * handle followed by Sheet("Data").Cell("A1"). GetPreviewFor rejects the expression in stages: it
 * needs tokens, must be recognised as Excel, must start with an identifier that keeps the keyword
 * order rules, and every later token must be a known Excel identifier or that keyword's literal
 * argument. The collected arguments are joined with "!" behind the first token in brackets, so a
 * handle wb gives "[wb] Data!A1", and the icon comes from the last token ExcelIconsMapper knows.
 * Legacy mode, fixed when the instance is built, decides how an expression is recognised as Excel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Excel Expression preview provider
    /// </summary>
    internal class LegacyExcelExpressionPreviewProvider : ExpressionPreviewProvider
    {
        #region Members and Constructor

        /// <summary>
        /// The first token fills the brackets; for example handle "wb" with pieces "Data" and "A1"
        /// renders as "[wb] Data!A1".
        /// </summary>
        private const string PreviewFormat = "[{0}] {1}";
        private const string ResultingExpressionGlue = "!";

        /// <summary>
        /// Set once in the constructor; the public constructor uses reflection and treats an
        /// ExpressionToken type with no ExpressionType property as legacy mode.
        /// </summary>
        private readonly bool _isLegacyMode;

        internal const string CurrentRow = "CurrentRow";
        internal const string ToStringIdentifier = "ToString";
        internal const string ByIndex = "ByIndex";
        internal const string ByField = "ByField";
        internal const string DataTableOutValue = "DataTableOutValue";

        /// <summary>
        /// ToString is also used outside Excel expressions, so it is left out of the fingerprint
        /// that detects Excel expressions.
        /// </summary>
        private static readonly string[] s_tokensNotUniqueToExcel = new[] { ToStringIdentifier };

        /// <summary>
        /// Keywords that must be followed at once by a string literal argument; that literal
        /// becomes one piece of the preview.
        /// </summary>
        private static readonly string[] s_excelIdentifierBeforeRelevantToken = new string[]
        {
            "Sheet",
            "Cell",
            "Table",
            "Range",
            "PivotTable",
            ByIndex,
            ByField,
        };

        /// <summary>
        /// Recognised keywords that are skipped while building the preview pieces and add nothing
        /// to the label.
        /// </summary>
        private static readonly string[] s_excelIdentifierNotRelatedToPreview = new[]
        {
            CurrentRow,
            ToStringIdentifier,
            "DataTableValue",
            DataTableOutValue,
            "Int32Value",
            "StringValue",
            "BooleanValue",
            "DoubleValue",
            "DecimalValue",
            "DateTimeValue",
            "TimeSpanValue",
        };

        /// <summary>
        /// Added to the preview under their own name because they take no literal argument.
        /// </summary>
        private static readonly string[] s_excelIdentifierToShowInPreview = new[]
        {
            "SelectedSheet",
            "SelectedCell",
            "SelectedRange",
        };

        /// <summary>
        /// Union of the three lists; any token after the first that is outside this set makes
        /// GetResultingPieces give up.
        /// </summary>
        private static readonly HashSet<string> s_allExcelIdentifiers = new HashSet<string>(s_excelIdentifierBeforeRelevantToken
            .Concat(s_excelIdentifierNotRelatedToPreview)
            .Concat(s_excelIdentifierToShowInPreview));

        /// <summary>
        /// Used only in legacy mode, where an expression counts as Excel if any of its tokens is in
        /// this set.
        /// </summary>
        private static readonly HashSet<string> s_excelIdentifierPreviewFingerprint = new HashSet<string>(s_allExcelIdentifiers
            .Where(t => !s_tokensNotUniqueToExcel.Contains(t)));

        public LegacyExcelExpressionPreviewProvider() : this(() => typeof(ExpressionToken).GetProperty("ExpressionType") == null)
        {
        }

        internal LegacyExcelExpressionPreviewProvider(Func<bool> isLegacyExpression)
        {
            // Evaluated once, so the mode stays the same for the whole life of the instance.
            _isLegacyMode = isLegacyExpression();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get the PreviewText, DisplayName and IconBrushUri for the current expression
        /// </summary>
        /// <param name="expression">Expression</param>
        /// <returns>PreviewText, DisplayName and IconBrushUri for the current expression</returns>
        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            // A null expression, a null token list and an empty token list all end here, which
            // also ensures that tokens[0] exists for every later check.
            if (expression?.GetTokens()?.Any() != true)
            {
                return null;
            }

            var tokens = expression
                .GetTokens()
                .ToArray();

            if (!IsValidExpression(tokens))
            {
                return null;
            }

            if (!DoBasicTokenChecks(tokens))
            {
                return null;
            }

            var resultingPieces = GetResultingPieces(tokens);

            if (resultingPieces == null)
            {
                return null;
            }

            return GetPreviewFor(tokens, resultingPieces);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Outside legacy mode only the first token's expression type is checked; in legacy mode no
        /// type is available, so all tokens are scanned for the fingerprint instead.
        /// </summary>
        private bool IsValidExpression(FlatExpressionToken[] tokens)
        {
            if (!_isLegacyMode)
            {
                return IsSupportedToken(tokens[0]);
            }

            return AreAnyRelevantTokens(tokens);
        }

        private bool IsSupportedToken(ExpressionToken firstToken)
        {
            // Accepts the expression when the first token's type implements either the workbook or
            // the current-row quick handle interface.
            return typeof(IWorkbookQuickHandle).IsAssignableFrom(firstToken.ExpressionType) ||
                typeof(ICurrentRowQuickHandle).IsAssignableFrom(firstToken.ExpressionType);
        }

        /// <summary>
        /// Starts at index 1 because the first token is the handle that the preview shows in
        /// brackets. An unknown token or a keyword without a proper argument makes it return an
        /// empty list rather than null.
        /// </summary>
        private List<string> GetResultingPieces(FlatExpressionToken[] tokens)
        {
            List<string> resultingPieces = new List<string>();

            for (int i = 1; i < tokens.Length; i++)
            {
                var currentToken = tokens[i];

                if (IsCurrentTokenInvalid(currentToken))
                {
                    return new List<string>();
                }

                // Such keywords are skipped without any argument check; for example ToString adds
                // nothing.
                if (s_excelIdentifierNotRelatedToPreview.Contains(currentToken.StringRepresentation))
                {
                    continue;
                }

                if (s_excelIdentifierToShowInPreview.Contains(currentToken.StringRepresentation))
                {
                    // identifier, not an element of the sheet
                    resultingPieces.Add(currentToken.StringRepresentation);
                }
                else if (!ProcessTokenSequence(tokens, ref i, resultingPieces))
                {
                    return new List<string>();
                }
            }

            return resultingPieces;
        }

        /// <summary>
        /// Moves i onto the argument through the ref parameter, so the caller's loop continues
        /// after it; for Sheet at index 1 with its literal at index 2, i ends at 2 and the next
        /// pass reads index 3.
        /// </summary>
        private bool ProcessTokenSequence(FlatExpressionToken[] tokens, ref int i, List<string> resultingPieces)
        {
            // the current token should be an excel identifier followed by a string literal one level deeper
            var currentToken = tokens[i];
            int depth;
            if (s_excelIdentifierBeforeRelevantToken.Contains(currentToken.StringRepresentation))
            {
                depth = currentToken.DepthLevel;
            }
            else
            {
                return false;
            }

            i++;
            // A keyword that is the last token has no argument, so the sequence fails.
            if (i >= tokens.Length)
            {
                return false;
            }

            currentToken = tokens[i];
            // The argument must be a string literal exactly one depth level below its keyword; a
            // keyword at depth 1 needs its literal at depth 2.
            if (currentToken?.Type == TokenType.StringLiteral && currentToken.DepthLevel == depth + 1)
            {
                resultingPieces.Add(currentToken.StringRepresentation);
            }
            else
            {
                return false;
            }

            return true;
        }

        private ExcelExpressionPreviewResult GetPreviewFor(FlatExpressionToken[] tokens, List<string> resultingPieces)
        {
            string completePreview = string.Empty;
            // ByIndex stores a zero-based column number, so the first piece is shown one-based;
            // "0" becomes column 1 through the AutoCompleteDefaultColumnName format. A piece that
            // is not a number, or no piece at all, throws, is traced and gives no preview.
            if (tokens.Length > 1 &&
                tokens[1].StringRepresentation == ByIndex)
            {
                try
                {
                    int zeroIndexColumnValue = int.Parse(resultingPieces[0]) + 1;
                    string columnValue = string.Format(Activities.Design.Properties.UiPath_Excel_Activities_Design.AutoCompleteDefaultColumnName, zeroIndexColumnValue);
                    completePreview = string.Format(PreviewFormat, tokens[0].StringRepresentation, columnValue);
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation(ex.ToString());
                    return null;
                }
            }
            else if (tokens.Length > 1 && tokens[1].StringRepresentation == DataTableOutValue)
            {
                // A DataTableOutValue right after the handle always shows the fixed CurrentRow
                // label with the default icon, and the icon scan is skipped.
                return new ExcelExpressionPreviewResult { Preview = LegacyExcelExpressionPreviewProvider.CurrentRow, IconBrushUri = ExcelIconsMapper.GetDefaultIcon() };
            }
            else
            {
                completePreview = string.Format(PreviewFormat, tokens[0].StringRepresentation, string.Join(ResultingExpressionGlue, resultingPieces));
            }

            return new ExcelExpressionPreviewResult
            {
                Preview = completePreview,
                IconBrushUri = GetUriForLastKnownToken(tokens)
            };
        }

        /// <summary>
        /// All tokens are scanned and the last match is kept, so in Sheet("Data").Cell("A1") the
        /// cell icon wins over the sheet icon; with no match the default icon stays.
        /// </summary>
        private static string GetUriForLastKnownToken(IEnumerable<FlatExpressionToken> tokens)
        {
            string lastIcon = ExcelIconsMapper.GetDefaultIcon();
            foreach (var token in tokens)
            {
                var icon = ExcelIconsMapper.GetIconFor(token, returnDefault: false);
                if (icon != null)
                {
                    lastIcon = icon;
                }
            }

            return lastIcon;
        }

        /// <summary>
        /// A token is invalid when it is a literal or another non-identifier, or an identifier
        /// outside the known Excel set.
        /// </summary>
        private bool IsCurrentTokenInvalid(ExpressionToken currentToken)
        {
            // must be an identifier
            if (currentToken.Type != TokenType.Identifier)
            {
                return true;
            }

            // not a recognized excel identifier
            if (!s_allExcelIdentifiers.Contains(currentToken.StringRepresentation))
            {
                return true;
            }

            return false;
        }

        private static bool AreAnyRelevantTokens(FlatExpressionToken[] tokens)
        {
            return tokens.Any(t => s_excelIdentifierPreviewFingerprint.Contains(t.StringRepresentation));
        }

        private static bool DoBasicTokenChecks(FlatExpressionToken[] tokens)
        {
            // The handle must be an identifier, so an expression that starts with a literal gets
            // no preview.
            if (tokens[0].Type != TokenType.Identifier)
            {
                return false;
            }

            // second check - token order
            if (!CurrentTokenListFollowsPrecedenceRules(tokens))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the current token list follows the excel identifiers precedence rules.
        /// e.g: Sheet -> Cell -> FilePath is correct, but FilePath -> Sheet -> Cell is invalid
        /// </summary>
        private static bool CurrentTokenListFollowsPrecedenceRules(FlatExpressionToken[] allTokens)
        {
            // Holds the non-literal tokens in the order they appear; its length and order drive
            // the duplicate check and the Cell and Range rule.
            var uniqueKeywords = new List<string>();

            for (int i = 0; i < allTokens.Length; i++)
            {
                FlatExpressionToken currentToken = allTokens[i];

                // Runs before literals are skipped so that each literal is compared with the token
                // just before it.
                if (!NoTwoConsecutiveLiterals(currentToken, allTokens, i))
                {
                    return false;
                }

                // if it's a literal token, we don't need to do the other checks
                if (currentToken.Type == TokenType.StringLiteral)
                {
                    continue;
                }

                // Any repeated identifier, including the handle, fails; for example
                // Sheet("A").Sheet("B") is rejected.
                if (!ProcessUniqueKeywords(uniqueKeywords, currentToken))
                {
                    return false;
                }

                if (!CheckFinalTokens(currentToken, i, allTokens))
                {
                    return false;
                }

                if (!CheckTokenPrecedenceRules(uniqueKeywords, currentToken, i))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool CheckFinalTokens(FlatExpressionToken currentToken, int i, FlatExpressionToken[] allTokens)
        {
            var finalTokens = new[] { ToStringIdentifier };

            // ToString is accepted only as the very last token.
            if (finalTokens.Contains(currentToken.StringRepresentation) &&
                i != allTokens.Length - 1)
            {
                return false;
            }

            return true;
        }

        private static bool ProcessUniqueKeywords(List<string> uniqueKeywords, FlatExpressionToken currentToken)
        {
            if (uniqueKeywords.Contains(currentToken.StringRepresentation))
            {
                return false;
            }

            // add the current token to the list of keywords
            uniqueKeywords.Add(currentToken.StringRepresentation);
            return true;
        }

        private static bool NoTwoConsecutiveLiterals(FlatExpressionToken currentToken, FlatExpressionToken[] allTokens, int i)
        {
            // if the current token is a literal and the previous one also is
            if (currentToken.Type == TokenType.StringLiteral && i > 0 && allTokens[i - 1].Type == TokenType.StringLiteral)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// i counts all tokens, literals included, so Table or Sheet is accepted only directly
        /// after the handle at index 1.
        /// </summary>
        private static bool CheckTokenPrecedenceRules(List<string> uniqueKeywords, FlatExpressionToken currentToken, int i)
        {
            switch (currentToken.StringRepresentation)
            {
                case "Table":
                    // made it in a separate case in case that they can be independent in the future
                    // if the sheet isn't the 2nd identifier of the set, the sequence is invalid
                    if (i != 1)
                    {
                        return false;
                    }

                    break;
                case "Sheet":
                    // if the sheet isn't the 2nd identifier of the set, the sequence is invalid
                    if (i != 1)
                    {
                        return false;
                    }

                    break;
                case "Range":
                case "Cell":
                    // can't have a cell or a range without first selecting a sheet
                    var acceptableCellAndRange = new[] { "Sheet", "SelectedSheet" };
                    // The current keyword has already been added, so Count - 2 is the keyword just
                    // before it: the list wb, Sheet, Cell passes, while wb, Cell fails for having
                    // fewer than three entries.
                    if (uniqueKeywords.Count < 3 || !acceptableCellAndRange.Contains(uniqueKeywords[uniqueKeywords.Count - 2]))
                    {
                        return false;
                    }

                    break;
                default:
                    break;
            }

            return true;
        }
        #endregion
    }
}
