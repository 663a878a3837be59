/*
 * Holds every field the number-format panel can show and, on save, turns the chosen Format into
 * one ICellFormat that carries only the fields that format uses. Loading works the other way. Each
 * field is read from the stored format only when it is of the matching class; otherwise the field
 * keeps a default. The custom text is filled from the stored format's Excel string, so choosing
 * Custom starts from how the previous format looked.
 */
using System;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business
{
    public class FormatOptionsViewModel
    {
        /// <summary>
        /// Used as the custom text only when there is no stored format or it yields no Excel
        /// string.
        /// </summary>
        private const string DefaultCustomFormat = "#,##0_);[Red](#,##0)";

        public CellFormat Format { get; set; }
        public int DecimalPlaces { get; set; }
        public bool UseSeparator { get; set; }
        public string Currency { get; set; }
        public bool CurrencySymbolAtTheEnd { get; set; }
        public DateType DateFormat { get; set; }
        public TimeType TimeFormat { get; set; }
        public bool IsAMPM { get; set; }
        public string CustomFormat { get; set; }

        /// <summary>
        /// Fields the chosen format does not use are dropped. For example, DecimalPlaces = 3 with
        /// Format = Date gives a DateFormat that holds only the date type.
        /// </summary>
        internal ICellFormat ToICellFormat()
        {
            switch (Format)
            {
                case CellFormat.General:
                    return new GeneralFormat();

                case CellFormat.Date:
                    return new Activities.Business.DateFormat { Type = DateFormat };

                case CellFormat.Time:
                    return new Activities.Business.TimeFormat { Type = TimeFormat, IsAMPM = IsAMPM };

                case CellFormat.Text:
                    return new TextFormat();

                case CellFormat.Number:
                    return new Activities.Business.NumberFormat { DecimalPlaces = DecimalPlaces, UseThousandSeparator = UseSeparator };

                case CellFormat.Currency:
                    return new Activities.Business.CurrencyFormat { Currency = Currency, SetAtTheEnd = CurrencySymbolAtTheEnd, DecimalPlaces = DecimalPlaces, UseThousandSeparator= UseSeparator };

                case CellFormat.Percentage:
                    // Percentage ignores UseSeparator and always writes false, which matches
                    // SHOW_SEPARATOR_OPTION in the wizard: that list leaves Percentage out.
                    return new Activities.Business.PercentageFormat { DecimalPlaces = DecimalPlaces, UseThousandSeparator = false };

                case CellFormat.Custom:
                    return new Activities.Business.CustomFormat { FormatAsString = CustomFormat };

                default:
                    // Reached only for a Format value outside the listed cases, such as an
                    // undefined number cast to CellFormat.
                    throw new NotSupportedException($"Unknown format: {Format}");
            }
        }

        /// <summary>
        /// A null format gives General with defaults of 2 decimals, "$", symbol in front,
        /// the short date, and hour:min:sec without AM/PM. Fields that don't apply to
        /// the stored format keep these defaults, so switching format in the dialog starts from
        /// them.
        /// </summary>
        internal static FormatOptionsViewModel FromICellFormat(ICellFormat cellFormat)
        {
            return new FormatOptionsViewModel
            {
                Format = cellFormat?.FormatType ?? CellFormat.General,
                DecimalPlaces = (cellFormat as Activities.Business.NumberFormat)?.DecimalPlaces ?? 2,
                UseSeparator = (cellFormat as Activities.Business.NumberFormat)?.UseThousandSeparator ?? false,
                Currency = (cellFormat as Activities.Business.CurrencyFormat)?.Currency ?? "$",
                CurrencySymbolAtTheEnd = (cellFormat as Activities.Business.CurrencyFormat)?.SetAtTheEnd ?? false,
                DateFormat = (cellFormat as Activities.Business.DateFormat)?.Type ?? DateType.Short,
                TimeFormat = (cellFormat as Activities.Business.TimeFormat)?.Type ?? TimeType.HoursMinutesSeconds,
                IsAMPM = (cellFormat as Activities.Business.TimeFormat)?.IsAMPM ?? false,
                CustomFormat = cellFormat?.ToExcelString(Activities.Business.ExcelFormatParameters.DefaultParameters) ?? DefaultCustomFormat
            };
        }
    }
}
