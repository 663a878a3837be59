/*
 * Turns filter choices into ExcelFilter objects. BuildBasicFilter makes a value-list filter from
 * plain strings. BuildAdvancedFilter first turns each operator and value pair into an Excel
 * criterion string through one shared FilterOperationBuilder. It then joins the two criteria with
 * AND or OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Extensions
{
    internal class ExcelFilterFactory
    {
        private class FilterOperationBuilder
        {
            /// <summary>
            /// Each operator maps to a function that builds the criterion text, with * as Excel's
            /// wildcard. For example, CONTAINS with "abc" gives "=*abc*" and ENDSWITH with "x"
            /// gives "=*x". NONE gives null, so that criterion is left out. EMPTY and NOTEMPTY
            /// ignore the value.
            /// </summary>
            private readonly Dictionary<ExcelFilterOperator, Func<string, object>> _operationToTranslatorMapping =
                new Dictionary<ExcelFilterOperator, Func<string, object>>
                {
                    {ExcelFilterOperator.NONE, value => null},
                    {ExcelFilterOperator.EQ, value => $"={value}"},
                    {ExcelFilterOperator.NOTEQ, value => $"<>{value}"},
                    {ExcelFilterOperator.GT, value => $">{value}"},
                    {ExcelFilterOperator.GTE, value => $">={value}"},
                    {ExcelFilterOperator.LT, value => $"<{value}"},
                    {ExcelFilterOperator.LTE, value => $"<={value}"},
                    { ExcelFilterOperator.STARTSWITH, value => $"={value}*" },
                    {ExcelFilterOperator.NOTSTARTSWITH, value => $"<>{value}*"},
                    {ExcelFilterOperator.ENDSWITH, value => $"=*{value}"},
                    {ExcelFilterOperator.NOTENDSWITH, value => $"<>*{value}"},
                    {ExcelFilterOperator.CONTAINS, value => $"=*{value}*"},
                    {ExcelFilterOperator.NOTCONTAINS, value => $"<>*{value}*"},
                    {ExcelFilterOperator.EMPTY,value => "="},
                    {ExcelFilterOperator.NOTEMPTY,value => "<>"}
                };

            internal object FromValueAndOperator(string value, ExcelFilterOperator excelFilterOperator)
            {
                // An operator with no entry in the dictionary makes the indexer throw
                // KeyNotFoundException.
                return _operationToTranslatorMapping[excelFilterOperator](value);
            }
        }
        /// <summary>
        /// The builder only reads its dictionary after construction, so one static instance serves
        /// every call.
        /// </summary>
        private static readonly FilterOperationBuilder OperationBuilder = new FilterOperationBuilder();

        public static IExcelFilter BuildBasicFilter(List<string> values)
        {
            // Each string is boxed so the array can be passed as Criteria1 with xlFilterValues,
            // which keeps rows whose cell equals any listed value. A null list throws in Select.
            return new ExcelFilter(values
                .Select(x => (object)x).ToArray(), null, XlAutoFilterOperator.xlFilterValues);
        }

        public static IExcelFilter BuildAdvancedFilter(LogicalOperator logicalOperator, string value1,
            ExcelFilterOperator condition1, string value2, ExcelFilterOperator condition2)
        {
            // Only the numeric value zero maps to xlAnd; every other value gives xlOr.
            var xlLogicalOperator = (int) logicalOperator == 0 ? XlAutoFilterOperator.xlAnd : XlAutoFilterOperator.xlOr;
            // For example, GT with "10" and LT with "0" under xlOr give the criteria ">10" and
            // "<0".
            return new ExcelFilter(OperationBuilder.FromValueAndOperator(value1, condition1), OperationBuilder.FromValueAndOperator(value2, condition2), xlLogicalOperator);
        }
    }
}
