/*
 * Turns filter requests into IExcelFilter objects for Excel's AutoFilter. BuildBasicFilter passes
 * a list of exact values with the xlFilterValues operator. BuildAdvancedFilter converts two
 * operator/value pairs into Excel criterion strings through one shared, stateless
 * FilterOperationBuilder and joins them with And or Or.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using XlAutoFilterOperator = Microsoft.Office.Interop.Excel.XlAutoFilterOperator;

namespace UiPath.Excel
{
    internal class ExcelFilterFactory
    {
        private static readonly FilterOperationBuilder OperationBuilder = new FilterOperationBuilder();

        private sealed class FilterOperationBuilder
        {
            /// <summary>
            /// Each operator maps to a criterion string in Excel's AutoFilter syntax, with * as the
            /// wildcard; for example CONTAINS with "abc" gives "=*abc*" and NOTSTARTSWITH gives
            /// "&lt;&gt;abc*". NONE yields null, and EMPTY and NOTEMPTY ignore the value.
            /// </summary>
            private readonly Dictionary<ExcelFilterOperator, Func<string, object>> _operationToTranslatorMapping =
                new Dictionary<ExcelFilterOperator, Func<string, object>>
                {
                    { ExcelFilterOperator.NONE, _ => null },
                    { ExcelFilterOperator.EQ, value => $"={value}" },
                    { ExcelFilterOperator.NOTEQ, value => $"<>{value}" },
                    { ExcelFilterOperator.GT, value => $">{value}" },
                    { ExcelFilterOperator.GTE, value => $">={value}" },
                    { ExcelFilterOperator.LT, value => $"<{value}" },
                    { ExcelFilterOperator.LTE, value => $"<={value}" },
                    { ExcelFilterOperator.STARTSWITH, value => $"={value}*" },
                    { ExcelFilterOperator.NOTSTARTSWITH, value => $"<>{value}*" },
                    { ExcelFilterOperator.ENDSWITH, value => $"=*{value}" },
                    { ExcelFilterOperator.NOTENDSWITH, value => $"<>*{value}" },
                    { ExcelFilterOperator.CONTAINS, value => $"=*{value}*" },
                    { ExcelFilterOperator.NOTCONTAINS, value => $"<>*{value}*" },
                    { ExcelFilterOperator.EMPTY, _ => "=" },
                    { ExcelFilterOperator.NOTEMPTY, _ => "<>" },
                };

            /// <summary>
            /// An operator missing from the mapping makes the dictionary indexer throw
            /// KeyNotFoundException.
            /// </summary>
            internal object FromValueAndOperator(string value, ExcelFilterOperator excelFilterOperator) =>
                _operationToTranslatorMapping[excelFilterOperator](value);
        }

        public static IExcelFilter BuildBasicFilter(List<string> values)
        {
            // Values are boxed into an object array for the criteria, and no second criterion is
            // given. A null list makes Select throw ArgumentNullException.
            return new ExcelFilter(
                values.Select<string, object>(x => x).ToArray(), null,
                XlAutoFilterOperator.xlFilterValues);
        }

        public static IExcelFilter BuildAdvancedFilter(
            LogicalOperator logicalOperator,
            string value1,
            ExcelFilterOperator condition1,
            string value2,
            ExcelFilterOperator condition2)
        {
            // Any logical operator other than And falls back to xlOr.
            XlAutoFilterOperator filterAutoFilterOperator = logicalOperator == LogicalOperator.And
                ? XlAutoFilterOperator.xlAnd
                : XlAutoFilterOperator.xlOr;

            return new ExcelFilter(
                OperationBuilder.FromValueAndOperator(value1, condition1),
                OperationBuilder.FromValueAndOperator(value2, condition2),
                filterAutoFilterOperator);
        }
    }
}
