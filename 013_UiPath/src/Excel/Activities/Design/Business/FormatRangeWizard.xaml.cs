/*
 * Dialog that edits three properties of a workflow model item together: number format, alignment
 * and font. The constructor converts each stored value into a view model through the view models'
 * From methods and fills the font and color lists. Nothing is written back until the dialog closes
 * with OK. At that point SaveFormat converts each view model back and sets all three properties.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using UiPath.Excel.Activities.Business;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FormatRangeWizard
    {
        /// <summary>
        /// Each array lists the formats that show one group of options. These match the fields
        /// ToICellFormat reads for each format; for example, Percentage shows decimals but not the
        /// separator.
        /// </summary>
        public static readonly CellFormat[] SHOW_DECIMAL_OPTION = { CellFormat.Number, CellFormat.Percentage, CellFormat.Currency };
        public static readonly CellFormat[] SHOW_CURRENCY_OPTION = { CellFormat.Currency };
        public static readonly CellFormat[] SHOW_SEPARATOR_OPTION = { CellFormat.Number, CellFormat.Currency };
        public static readonly CellFormat[] SHOW_DATE_OPTION = { CellFormat.Date };
        public static readonly CellFormat[] SHOW_TIME_OPTION = { CellFormat.Time };
        public static readonly CellFormat[] SHOW_CUSTOM_OPTION = { CellFormat.Custom };

        public FormatOptionsViewModel FormatOptions { get; set; }
        public AlignmentOptionsViewModel AlignmentOptions { get; set; }
        public FontOptionsViewModel FontOptions { get; set; }
        public ObservableCollection<FontFamily> SystemFonts { get; set; }

        public ObservableCollection<Color> FontColors { get; set; }

        public ObservableCollection<Color> FillColors { get; set; }

        private readonly string _formatPropertyName;
        private readonly string _alignmentPropertyName;
        private readonly string _fontPropertyName;

        /// <summary>
        /// Edits the step's number format, alignment and font properties of the given names; they
        /// are read, with the machine's fonts and the named colors, before the bindings are made.
        /// </summary>
        public FormatRangeWizard(ModelItem modelItem, string formatPropertyName, string alignmentPropertyName, string fontPropertyName)
        {
            ModelItem = modelItem;
            Context = modelItem.GetEditingContext();
            _formatPropertyName = formatPropertyName;
            _alignmentPropertyName = alignmentPropertyName;
            _fontPropertyName = fontPropertyName;
            InitializeFormatFromProperty();
            InitializeAlignmentFromProperty();
            InitializeFontFromProperty();
            InitializeSystemFonts();
            InitializeSystemColors();
            InitializeComponent();
        }

        private void InitializeFormatFromProperty()
        {
            // A property with no value, or a value of another type, arrives as null, and
            // FromICellFormat then returns its defaults.
            var cellFormat = ModelItem.Properties[_formatPropertyName]?.Value?.GetCurrentValue() as ICellFormat;
            FormatOptions = FormatOptionsViewModel.FromICellFormat(cellFormat);
        }

        private void InitializeAlignmentFromProperty()
        {
            var alignment = ModelItem.Properties[_alignmentPropertyName]?.Value?.GetCurrentValue() as AlignmentOptions;
            AlignmentOptions = AlignmentOptionsViewModel.FromAlignmentOptions(alignment);
        }

        private void InitializeFontFromProperty()
        {
            var font = ModelItem.Properties[_fontPropertyName]?.Value?.GetCurrentValue() as FontOptions;
            FontOptions = FontOptionsViewModel.FromFontOptions(font);
        }

        private static readonly double[] DefaultFontSizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

        private void InitializeSystemFonts()
        {
            SystemFonts = new ObservableCollection<FontFamily>();
            // Families lists the families installed on the current machine, so the list can differ
            // from one machine to another.
            var fonts = System.Drawing.FontFamily.Families.ToList();
            foreach (var font in fonts)
            {
                SystemFonts.Add(font);
            }
        }

        private void InitializeSystemColors()
        {
            FontColors = new ObservableCollection<Color>();
            FillColors = new ObservableCollection<Color>();

            // Only the static named colors, such as Red or Transparent, are of type Color. The
            // type check drops instance properties like R or Name, and each color kept is rebuilt
            // by name.
            foreach (var property in typeof(Color).GetProperties())
            {
                if(property.PropertyType.FullName == "System.Drawing.Color")
                    FontColors.Add(Color.FromName(property.Name));
            }
            // After this assignment both lists are the same collection, so the empty fill list
            // created above is replaced and the two always hold the same colors.
            FillColors = FontColors;
        }

        protected override void OnWorkflowElementDialogClosed(bool? dialogResult)
        {
            // Cancel, or a close that gives null, saves nothing.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                SaveFormat();
            }
            base.OnWorkflowElementDialogClosed(dialogResult);
        }

        /// <summary>
        /// Each To method builds a new value, so the model item never shares an object with this
        /// dialog. ToICellFormat throws for an unknown Format before any property has been set.
        /// </summary>
        internal void SaveFormat()
        {
            ModelItem.Properties[_formatPropertyName].SetValue(FormatOptions.ToICellFormat());
            ModelItem.Properties[_alignmentPropertyName].SetValue(AlignmentOptions.ToAlignmentOptions());
            ModelItem.Properties[_fontPropertyName].SetValue(FontOptions.ToFontOptions());
        }


        private void DecimalsTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text that does not parse as an integer. For example, "5" passes,
            // while "." or a lone "-" is rejected.
            e.Handled = ! int.TryParse(e.Text, out _);
        }
    }
}
