/*
 * Maps a date style to an Excel number-format string for date cells. ExcelFormatParameters carries
 * the decimal and thousands separators that format writers receive; DefaultParameters falls back
 * to "." and ",".
 */
using System;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    public class DateFormat : ICellFormat
    {
        public DateType Type { get; set; }

        public CellFormat FormatType => CellFormat.Date;
        /// <summary>
        /// Fixed at true for every instance; InsertColumnX passes this flag to SetFormat when it
        /// formats a whole sheet column.
        /// </summary>
        public bool UseLocal { get => true; }

        /// <summary>
        /// Only Long and Short have a format, so any other DateType value throws ArgumentException,
        /// and ToExcelString fails the same way.
        /// </summary>
        private string ConvertTypeToString()
        {
            switch (Type)
            {
                case DateType.Long:
                    return UiPath_Excel_Activities.FormatExcelLongDate;
                case DateType.Short:
                    return UiPath_Excel_Activities.FormatExcelShortDate;

                default:
                    throw new ArgumentException("Type");
            }
        }
        /// <summary>
        /// The separators in parameters are not read, because date formats come straight from the
        /// UiPath_Excel_Activities strings.
        /// </summary>
        public string ToExcelString(ExcelFormatParameters parameters) => ConvertTypeToString();
    }

    public struct ExcelFormatParameters
    {
        private const string DefaultDecimalSeparator = ".";
        private const string DefaultThousandsSeparator = ",";
        internal string DecimalSeparator { get; }
        internal string ThousandsSeparator { get; }
        internal ExcelFormatParameters(string decimalSeparator, string thousandsSeparator)
        {
            DecimalSeparator = decimalSeparator;
            ThousandsSeparator = thousandsSeparator;
        }

        public static readonly ExcelFormatParameters DefaultParameters = new ExcelFormatParameters(DefaultDecimalSeparator, DefaultThousandsSeparator);
    }
}
