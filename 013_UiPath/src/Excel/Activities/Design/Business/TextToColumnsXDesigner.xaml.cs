/*
 * Builds the text-to-columns designer's view and fills its parsing-type and text-qualifier combo
 * boxes with localized enum descriptions. As the parsing type changes, it switches which option
 * panel is visible. The line-break and other checkboxes clear each other when checked.
 */
using UiPath.Excel.Activities.Design.Common;
using System.Windows;
using System.Windows.Controls;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class TextToColumnsXDesigner
    {
        public TextToColumnsXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<TextToColumnsParsingType>(ParsingTypeComboBox);
            LocalizedComboBox.SetDescriptions<TextToColumnsTextQualifier>(TextQualifierComboBox);
        }

        private void ParsingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection, or an item that is not a localized enum, leaves both panels as
            // they are.
            if (e.AddedItems.Count == 0) return;
            var parsingType = (e.AddedItems[0] as UiPath.Shared.LocalizedEnum)?.Value;
            if (parsingType == null) return;

            // Fixed width shows only the fixed-width options; any other parsing type shows only
            // the delimited options.
            if (parsingType.Equals(TextToColumnsParsingType.FixedWidth))
            {
                DelimitedPanelOptions.Visibility = Visibility.Collapsed;
                FixedWidthOptions.Visibility = Visibility.Visible;
            }
            else
            {
                DelimitedPanelOptions.Visibility = Visibility.Visible;
                FixedWidthOptions.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Checking line break unchecks the other box, so these handlers keep at most one of the
        /// two checked.
        /// </summary>
        private void LineBreak_OnChecked(object sender, RoutedEventArgs e)
        {
            OtherCheckBox.IsChecked = false;
        }

        private void OtherCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            LineBreakCheckbox.IsChecked = false;
        }
    }
}
