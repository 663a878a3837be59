/*
 * Maps expression tokens and named workbook items to icon URIs for the Excel design-time previews.
 * Two lookup tables pick an icon name, one keyed by a token's text and one by a named item's type,
 * and every name is formatted into the same resource URI pattern. When no entry matches, the
 * caller chooses between the default preview icon and null, so a caller such as the legacy preview
 * provider can scan many tokens and keep only the ones with a real match.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Services
{
    internal static class ExcelIconsMapper
    {
        /// <summary>
        /// The {0} placeholder receives the icon name in GetUriForIcon; for example "ExcelCellIcon"
        /// becomes the same URI ending in Themes/Icons/ExcelCellIcon.
        /// </summary>
        private const string ExcelIconUri = "uipath://UiPath.Excel.Activities.Design;Themes/Icons/{0}";

        /// <summary>
        /// Icon name used whenever nothing matches and the caller asks for a default;
        /// GetDefaultIcon formats it like any other name.
        /// </summary>
        private const string DefaultIcon = "ExcelPreviewProviderIcon";

        /// <summary>
        /// Keys are matched against a token's exact StringRepresentation with the default
        /// case-sensitive string comparer, so "sheet" finds nothing. Each Selected form shares the
        /// icon of its plain keyword, and both index and field access show the current-row icon.
        /// </summary>
        private static readonly Dictionary<string, string> s_tokensToIconUri = new Dictionary<string, string>
        {
            {
                LegacyExcelExpressionPreviewProvider.ByIndex,
                "ExcelCurrentRow"
            },
            {
                LegacyExcelExpressionPreviewProvider.ByField,
                "ExcelCurrentRow"
            },
            {
                "Table",
                "ExcelTableIcon"
            },
            {
                "PivotTable",
                "ExcelTableIcon"
            },
            {
                "Sheet",
                "ExcelSheetIcon"
            },
            {
                "SelectedSheet",
                "ExcelSheetIcon"
            },
            {
                "Range",
                "ExcelRangeIcon"
            },
            {
                "SelectedRange",
                "ExcelRangeIcon"
            },
            {
                "Cell",
                "ExcelCellIcon"
            },
            {
                "SelectedCell",
                "ExcelCellIcon"
            }
        };

        /// <summary>
        /// Every listed type has an entry, including Invalid, which gets the table icon; the
        /// default icon is used only for a type that is not listed here.
        /// </summary>
        private static readonly Dictionary<ExcelNamedItemType, string> s_itemTypeToIconUri = new Dictionary<ExcelNamedItemType, string>
        {
            {
                ExcelNamedItemType.SheetCell,
                "ExcelCellIcon"
            },
            {
                ExcelNamedItemType.DataTableMember,
                "ExcelColumnIcon"
            },
            {
                ExcelNamedItemType.TableField,
                "ExcelColumnIcon"
            },
            {
                ExcelNamedItemType.ExcelTable,
                "ExcelTableIcon"
            },
            {
                ExcelNamedItemType.SheetRange,
                "ExcelRangeIcon"
            },
            {
                ExcelNamedItemType.DefinedRangeSheet,
                "ExcelCellIcon"
            },
            {
                ExcelNamedItemType.DefinedRangeGlobal,
                "ExcelRangeIcon"
            },
            {
                ExcelNamedItemType.SheetSpecial,
                "ExcelSheetIcon"
            },
            {
                ExcelNamedItemType.SheetOrdinary,
                "ExcelSheetIcon"
            },
            {
                ExcelNamedItemType.ExcelPivotTable,
                "ExcelTableIcon"
            },
            {
                ExcelNamedItemType.Formula,
                "ExcelCellIcon"
            },
            {
                ExcelNamedItemType.FormulaArray,
                "ExcelRangeIcon"
            },
            {
                ExcelNamedItemType.TableFormula,
                "ExcelTableIcon"
            },
            {
                ExcelNamedItemType.Invalid,
                "ExcelTableIcon"
            }
        };

        /// <summary>
        /// Returns null only when the item's type has no entry and returnDefault is false; a
        /// missing type otherwise yields the default icon URI.
        /// </summary>
        internal static string GetIconFor(ExcelNamedItem item, bool returnDefault = true)
        {
            if (s_itemTypeToIconUri.TryGetValue(item.Type, out string value))
            {
                return GetUriForIcon(value);
            }
            else if (returnDefault is false)
            {
                return null;
            }
            else
            {
                return GetDefaultIcon();
            }
        }

        internal static string GetIconFor(FlatExpressionToken token, bool returnDefault = true)
        {
            // String literals are excluded before the lookup, so a quoted argument whose text
            // happens to be "Sheet" or "Cell" never selects an icon.
            if (token.Type != TokenType.StringLiteral && s_tokensToIconUri.TryGetValue(token.StringRepresentation, out string value))
            {
                return GetUriForIcon(value);
            }
            else if (returnDefault is false)
            {
                return null;
            }
            else
            {
                return GetDefaultIcon();
            }
        }

        internal static string GetDefaultIcon()
        {
            return GetUriForIcon(DefaultIcon);
        }

        internal static string GetUriForIcon(string icon)
        {
            return string.Format(ExcelIconUri, icon);
        }
    }
}
