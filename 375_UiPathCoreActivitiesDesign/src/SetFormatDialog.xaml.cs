using System.Activities.Presentation;
using UiPath.Core;
using UiPath.Core.Activities;
using System.Windows;
using FormsClipboard = System.Windows.Forms.Clipboard;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for SetFormatDialog.xaml
    /// </summary>
    public partial class SetFormatDialog : WorkflowElementDialog
    {
        //
        // Summary:
        //     New instance of IFormatProvider for general number format
        public GeneralNumberFormatProvider GeneralNumberFormatProvider { get; private set; }
        //
        // Summary:
        //     New instance of IFormatProvider for percentage number format
        public PercentageNumberFormatProvider PercentageNumberFormatProvider { get; private set; }
        //
        // Summary:
        //     New instance of IFormatProvider for date and time format
        public DateTimeFormatProvider DateTimeFormatProvider { get; private set; }
        //
        // Summary:
        //     New instance of IFormatProvider for currency format
        public CurrencyNumberFormatProvider CurrencyNumberFormatProvider { get; private set; }
        //
        // Summary:
        //     A list consisting of all four format providers
        public List<IFormatProvider> AvailableFormatProviders { get; private set; }
        //
        // Summary:
        //     This property represents the object returned by the dialog.
        public IFormatProvider SelectedFormat { get; set; }
        //
        // Summary:
        //     A list of all possible decimal separators in numbers
        //     (example: '.' for decimal numbers)
        public List<string> SeparatorsList { get; set; }
        //
        // Summary:
        //     A list of all possible date and time patterns
        public List<string> DateTimePatternList { get; set; }
        //
        // Summary:
        //     A list of all possible currency symbols (example: '$' for US dollars)
        public List<string> SymbolsList { get; set; }
        //
        // Summary:
        //     Constructor for SetFormatDialog.
        //     Loads the windows components and sets up data on the dialog
        //
        // Parameters:
        //   format:
        //     The current format provider for 'SetFormat' activity
        //
        //   context:
        //     Editing context
        public SetFormatDialog(IFormatProvider format, EditingContext context = null)
        {
            // Many cultures share a separator, so Distinct keeps one entry per value, in
            // first-seen culture order.
            SeparatorsList = s_allCurrencies.Select(cultureInfo => cultureInfo.NumberFormat.NumberDecimalSeparator).Distinct().ToList();
            // Patterns come from the invariant culture, so this list does not change with the
            // user's regional settings.
            DateTimePatternList = DateTimeFormatInfo.InvariantInfo.GetAllDateTimePatterns().ToList();
            SymbolsList = s_allCurrencies.Select(cultureInfo => cultureInfo.NumberFormat.CurrencySymbol).Distinct().ToList();

            // A fresh instance of every type exists first, so all four choices are present even
            // when no format is passed in.
            GeneralNumberFormatProvider = new GeneralNumberFormatProvider();
            PercentageNumberFormatProvider = new PercentageNumberFormatProvider();
            DateTimeFormatProvider = new DateTimeFormatProvider();
            CurrencyNumberFormatProvider = new CurrencyNumberFormatProvider();

            if (format != null)
            {
                // Only these four types are adopted. Any other IFormatProvider is ignored and
                // falls through to the general number default.
                if(format is GeneralNumberFormatProvider)
                    SelectedFormat = GeneralNumberFormatProvider = format as GeneralNumberFormatProvider;
                else if (format is PercentageNumberFormatProvider)
                    SelectedFormat = PercentageNumberFormatProvider = format as PercentageNumberFormatProvider;
                else if (format is DateTimeFormatProvider)
                    SelectedFormat = DateTimeFormatProvider = format as DateTimeFormatProvider;
                else if (format is CurrencyNumberFormatProvider)
                    SelectedFormat = CurrencyNumberFormatProvider = format as CurrencyNumberFormatProvider;
            }

            // Covers a null format and an unrecognised provider type.
            if (SelectedFormat == null)
                SelectedFormat = GeneralNumberFormatProvider;

            // Built after the replacement above, so the entry matching SelectedFormat is the same
            // instance, not a fresh default.
            AvailableFormatProviders = new List<IFormatProvider>()
            {
                DateTimeFormatProvider,
                GeneralNumberFormatProvider,
                CurrencyNumberFormatProvider,
                PercentageNumberFormatProvider
            };

            Context = context;
            InitializeComponent();
        }

        /// <summary>
        /// Static, so the culture enumeration runs once and all dialog instances share its result.
        /// </summary>
        private static CultureInfo[] s_allCurrencies = CultureInfo.GetCultures(CultureTypes.AllCultures);
    }
}
