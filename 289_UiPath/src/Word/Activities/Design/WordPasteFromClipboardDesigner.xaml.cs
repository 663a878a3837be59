using UiPath.Shared;
using UiPath.Word.Properties;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UiPath.Word.Activities.Design
{
    public partial class WordPasteFromClipboardDesigner
    {
        public WordPasteFromClipboardDesigner()
        {
            InitializeComponent();
            InitComboBoxes();
        }

        /// <summary>
        /// Keeps Position consistent with the chosen paste anchor: beginning maps to Before and end
        /// maps to After.
        /// </summary>
        private void PasteRelativeToComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The first selection has nothing removed, so the Position stored in the model is not
            // overwritten.
            if (e.RemovedItems.Count == 0)
                return;
            PasteRelativeToType value = (PasteRelativeToType)PasteRelativeToComboBox.SelectedValue;
            switch (value)
            {
                case PasteRelativeToType.BeginningOfSelection:
                    PositionComboBox.SelectedValue = Position.Before;
                    break;
                case PasteRelativeToType.EndOfSelection:
                    PositionComboBox.SelectedValue = Position.After;
                    break;
                // Any other anchor value is rejected with a localized error, which surfaces in the
                // designer.
                default:
                    throw new WordException(Word.Properties.UiPath_Word.WordPasteFromClipboard_UnsuportedOperationExceptionMessage);
            }
        }

        /// <summary>
        /// Position has display paths but no ItemsSource here, so it shows whatever is bound to it
        /// elsewhere.
        /// </summary>
        private void InitComboBoxes()
        {
            SetLocalizationRelatedValues(new[] { PasteRelativeToComboBox, PositionComboBox, PasteOptionComboBox });
            PasteRelativeToComboBox.ItemsSource = LocalizedEnum<PasteRelativeToType>.GetLocalizedValues();
            PasteOptionComboBox.ItemsSource = LocalizedEnum<PasteOptionType>.GetLocalizedValues();
        }

        private void SetLocalizationRelatedValues(Selector[] selectors)
        {
            foreach (var selector in selectors)
            {
                selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
                selector.SelectedValuePath = nameof(LocalizedEnum.Value);
            }
        }
    }
}
