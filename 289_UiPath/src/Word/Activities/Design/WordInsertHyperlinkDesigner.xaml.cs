/*
 * Tracks whether an insert-hyperlink designer places the link relative to the document or to found
 * text. On model load, InitFromModelItem picks the mode from whether TextToSearchFor is set. A
 * change in the mode box writes the mode to the model item and, for the document mode, clears the
 * search text. Both combo boxes show localized names but bind enum values.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Shared;
using UiPath.Word.Properties;
using UiPath.Word.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UiPath.Word.Activities.Design
{
    public partial class WordInsertHyperlinkDesigner
    {
        public InsertHyperlinkRelativeToType InsertRelativeTo { get; set; }

        public WordInsertHyperlinkDesigner()
        {
            InitializeComponent();
            InitComboBoxes();
        }

        protected override void OnModelItemChanged(object newItem)
        {
            base.OnModelItemChanged(newItem);
            // A null item, or one that is not a ModelItem, starts in document mode.
            InitFromModelItem(newItem as ModelItem);
        }

        /// <summary>
        /// A set TextToSearchFor means the relative-to-text mode. Anything else starts at
        /// relative to the document.
        /// </summary>
        private void InitFromModelItem(ModelItem mi)
        {
            if (mi?.Properties["TextToSearchFor"]?.IsSet == true)
            {
                InsertRelativeTo = InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText;
            }
            else
            {
                InsertRelativeTo = InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument;
            }
        }
        /// <summary>
        /// Only the relative-to-document mode clears the search text. Other modes keep whatever was entered.
        /// </summary>
        protected void InsertRelativeToComboBox_SelectionChanged(object sender, System.EventArgs eventArgs)
        {
            // Relies on InsertRelativeTo already holding the new selection when this handler runs.
            base.ModelItem?.Properties["InsertRelativeTo"]?.SetValue(InsertRelativeTo);
            if (InsertRelativeTo == InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument)
            {
                // Without this, leftover search text would make InitFromModelItem pick the text
                // mode on the next load.
                base.ModelItem?.Properties["TextToSearchFor"]?.SetValue(null);
            }
        }

        private void InitComboBoxes()
        {
            // The position box gets the same name and value paths, so it also binds enum values.
            SetLocalizationRelatedValues(new[] { InsertRelativeToComboBox, PositionComboBox });
            InsertRelativeToComboBox.ItemsSource = LocalizedEnum<InsertHyperlinkRelativeToType>.GetLocalizedValues();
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
