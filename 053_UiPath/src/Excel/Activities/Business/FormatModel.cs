/*
 * Cell formats that each produce an Excel number-format string, using the separators passed in
 * ExcelFormatParameters. General and Text return fixed codes. NumberFormat builds an integer
 * pattern followed by decimal zeros; CurrencyFormat and PercentageFormat reuse it, either changing
 * the integer pattern and adding a currency tag or appending a percent sign. CustomFormat returns
 * its stored string unchanged, and TimeFormat joins a clock pattern with an optional 12-hour
 * prefix and suffix. UseLocal is false only for General and Text; FormatRangeX passes this flag to
 * the workbook together with the string.
 */
namespace UiPath.Excel.Activities.Business
{
    #region Number Formats

    public class GeneralFormat : ICellFormat
    {
        private const string General = "General";

        public CellFormat FormatType => CellFormat.General;

        public bool UseLocal => false;

        public string ToExcelString(ExcelFormatParameters parameters)
        {
            return General;
        }
    }

    public class TextFormat : ICellFormat
    {
        private const string Text = "@";

        public CellFormat FormatType => CellFormat.Text;

        public bool UseLocal => false;

        public string ToExcelString(ExcelFormatParameters parameters)
        {
            return Text;
        }
    }

    /// <summary>
    /// Example with thousands separator ',' and decimal separator '.': DecimalPlaces 2 with the
    /// separator gives "#,##0.00", and without it gives "0.00". A DecimalPlaces of zero or less
    /// adds no decimal part.
    /// </summary>
    public class NumberFormat : ICellFormat
    {
        private const string Number = "0";
        private const string NumberWithSeparator = "#{0}##0";

        public int DecimalPlaces { get; set; }
        public bool UseThousandSeparator { get; set; }

        public virtual CellFormat FormatType => CellFormat.Number;
        /// <summary>
        /// Integer pattern used when there is no thousands separator. Subclasses can override it,
        /// as CurrencyFormat does.
        /// </summary>
        protected virtual string SingleNumberFormat => Number;
        public bool UseLocal => true;

        public virtual string ToExcelString(ExcelFormatParameters parameters)
        {
            var formatBuilder = new System.Text.StringBuilder();
            if (UseThousandSeparator)
            {
                formatBuilder.Append(string.Format(NumberWithSeparator, parameters.ThousandsSeparator));
            }
            else
            {
                formatBuilder.Append(SingleNumberFormat);
            }
            if (DecimalPlaces > 0)
            {
                formatBuilder.Append(parameters.DecimalSeparator);
                for (int i = 0; i < DecimalPlaces; i++)
                {
                    formatBuilder.Append("0");
                }
            }
            return formatBuilder.ToString();
        }
    }

    /// <summary>
    /// The integer pattern becomes "#" instead of "0". Example with Currency "EUR", two decimals,
    /// no thousands separator and '.' as decimal separator: "[$EUR]#.00", or "#.00[$EUR]" when
    /// SetAtTheEnd is true.
    /// </summary>
    public class CurrencyFormat : NumberFormat
    {
        private const string NumberForCurrency = "#";
        public string Currency { get; set; }
        public bool SetAtTheEnd { get; set; }
        private const string CurrencyExcelPattern = "[${0}]";

        public override CellFormat FormatType => CellFormat.Currency;

        protected override string SingleNumberFormat => NumberForCurrency;

        public override string ToExcelString(ExcelFormatParameters parameters)
        {
            var numberFormat = base.ToExcelString(parameters);
            if (!SetAtTheEnd)
            {
                return string.Format(CurrencyExcelPattern, Currency) + numberFormat;
            }
            else
            {
                return numberFormat + string.Format(CurrencyExcelPattern, Currency);
            }
        }
    }

    /// <summary>
    /// Adds a percent sign after the number pattern, so DecimalPlaces 1 without a thousands
    /// separator gives "0.0%" when the decimal separator is '.'.
    /// </summary>
    public class PercentageFormat : NumberFormat
    {
        private const string Percentage = "%";
        public override CellFormat FormatType => CellFormat.Percentage;

        public override string ToExcelString(ExcelFormatParameters parameters)
        {
            return base.ToExcelString(parameters) + Percentage;
        }
    }

    /// <summary>
    /// Returns FormatAsString exactly as it was set, ignoring the separators.
    /// </summary>
    public class CustomFormat : ICellFormat
    {
        public string FormatAsString { get; set; }
        public virtual CellFormat FormatType => CellFormat.Custom;

        public bool UseLocal => true;

        public string ToExcelString(ExcelFormatParameters parameters)
        {
            return FormatAsString;
        }
    }

    #endregion

    #region Date and Time Formats

    /// <summary>
    /// HoursMinutes in 24-hour form gives "h:mm;@". With IsAMPM set, HoursMinutesSeconds gives
    /// "[$-en-US]h:mm:ss AM/PM;@". Any other Type value throws an ArgumentException from
    /// ConvertTypeToString.
    /// </summary>
    public class TimeFormat : ICellFormat
    {
        private const string AmPm = " AM/PM";

        public CellFormat FormatType => CellFormat.Time;

        public bool UseLocal => true;

        private const string HoursMinutesExcelFormat = "h:mm";
        private const string HoursMinuesSecondsExcelFormat = "h:mm:ss";
        private const string H24TimeSuffix = ";@";
        private const string AmPmTimePrefix = "[$-en-US]";

        public bool IsAMPM { get; set; }
        public TimeType Type { get; set; }

        private string ConvertTypeToString()
        {
            switch (Type)
            {
                case TimeType.HoursMinutes:
                    return HoursMinutesExcelFormat;
                case TimeType.HoursMinutesSeconds:
                    return HoursMinuesSecondsExcelFormat;
                default:
                    throw new System.ArgumentException("Type");
            }
        }

        public string ToExcelString(ExcelFormatParameters parameters)
        {
            if (!IsAMPM)
            {
                return ConvertTypeToString() + H24TimeSuffix;
            }
            else
            {
                return AmPmTimePrefix + ConvertTypeToString() + AmPm + H24TimeSuffix;
            }
        }
    }

    #endregion
}
