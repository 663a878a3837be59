/*
 * Keeps a paste-from-clipboard designer's anchor and Position choices consistent. The anchor box
 * lists localized PasteRelativeToType values, and changing it resets Position to a default that
 * fits the new anchor. The paste-option box lists localized PasteOptionType values. All three
 * boxes display localized names but bind enum values.
 */
using UiPath.Shared;
using UiPath.Word.Properties;
using UiPath.Word.Enums;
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
        /// Keeps Position valid for the chosen paste anchor: relative to the document it starts at the
        /// document's start, relative to a text after the text.
        /// </summary>
        private void PasteRelativeToComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // No removed item means no previous selection, as on the first selection, so the
            // stored Position is left alone rather than overwritten.
            if (e.RemovedItems.Count == 0)
                return;
            PasteRelativeToType value = (PasteRelativeToType)PasteRelativeToComboBox.SelectedValue;
            switch (value)
            {
                case PasteRelativeToType.PasteFromClipboardRelativeToDocument:
                    // Example: switching from text to document moves Position to Start.
                    PositionComboBox.SelectedValue = Position.Start;
                    break;
                case PasteRelativeToType.PasteFromClipboardRelativeToText:
                    PositionComboBox.SelectedValue = Position.After;
                    break;
                default:
                    // Any anchor value outside the two handled ones raises a WordException with a
                    // localized message.
                    throw new WordException(Word.Properties.UiPath_Word.WordPasteFromClipboard_UnsuportedOperationExceptionMessage);
            }
        }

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
