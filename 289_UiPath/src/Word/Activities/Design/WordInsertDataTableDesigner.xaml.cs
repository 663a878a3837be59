/*
 * Keeps an insert-table designer's relative-to mode in step with its model item. When a model item
 * arrives, InitFromModelItem derives InsertRelativeTo from whether Text or Bookmark is set. When
 * the user changes the mode box, the handler writes the mode back to the model and then clears or
 * moves Text, Bookmark and Occurrence to fit it. The handler reads InsertRelativeTo, so that
 * property must already hold the new choice when the event fires.
 */
using System;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Shared;
using UiPath.Word.Properties;

namespace UiPath.Word.Activities.Design
{
    public partial class WordInsertDataTableDesigner
    {
        /// <summary>
        /// Read by the selection handler, so it must hold the current choice before that handler
        /// runs.
        /// </summary>
        public InsertRelativeType InsertRelativeTo { get; set; }

        public WordInsertDataTableDesigner()
        {
            InitializeComponent();
            InitComboboxes();

            // A nullable int lets the occurrence index expression stay empty.
            OccurrenceIndexEtb.ExpressionType = typeof(int?);
        }

        protected override void OnModelItemChanged(object newItem)
        {
            base.OnModelItemChanged(newItem);
            // A null item, or one that is not a ModelItem, casts to null, and the mode then falls
            // to None.
            InitFromModelItem(newItem as ModelItem);
        }

        /// <summary>
        /// Text takes precedence over Bookmark. When neither is set, the mode defaults to
        /// None, so a null model item also lands there.
        /// </summary>
        private void InitFromModelItem(ModelItem mi)
        {
            if (mi?.Properties["Text"]?.IsSet == true)
            {
                InsertRelativeTo = InsertRelativeType.Text;
            }
            else if (mi?.Properties["Bookmark"]?.IsSet == true)
            {
                InsertRelativeTo = InsertRelativeType.Bookmark;
            }
            else
            {
                InsertRelativeTo = InsertRelativeType.None;
            }
        }

        private void InitComboboxes()
        {
            SetLocalizationRelatedValues(new[] { PositionComboBox, OccurrenceCombobox, InsertRelativeToCombobox });
            // The mode box lists every InsertRelativeType value, including None.
            InsertRelativeToCombobox.ItemsSource = LocalizedEnum<InsertRelativeType>.GetLocalizedValues();
        }

        private void SetLocalizationRelatedValues(Selector[] selectors)
        {
            foreach (var selector in selectors)
            {
                // Shows the localized name while SelectedValue yields the enum value, so the model
                // stores the enum rather than display text.
                selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
                selector.SelectedValuePath = nameof(LocalizedEnum.Value);
            }
        }

        /// <summary>
        /// Switching mode clears the settings that don't apply to it. Between Text and Bookmark
        /// the entered value is carried over instead of lost.
        /// </summary>
        private void InsertRelativeToCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ModelItem?.Properties["InsertRelativeTo"]?.SetValue(InsertRelativeTo);

            switch (InsertRelativeTo)
            {
                case InsertRelativeType.None:
                    ModelItem?.Properties["Bookmark"]?.SetValue(null);
                    ModelItem?.Properties["Text"]?.SetValue(null);
                    ModelItem?.Properties["Occurrence"]?.SetValue(Occurrence.All);
                    break;
                case InsertRelativeType.Text:
                    // RemovedItems holds the previous selection, so a value is carried over only
                    // when coming from Bookmark; switching from None copies nothing.
                    if (e.RemovedItems.Cast<LocalizedEnum>().Any(le => InsertRelativeType.Bookmark.Equals(le.Value)))
                    {
                        // The copy must come before clearing Bookmark, or null would be copied.
                        // Example: Bookmark "Intro" becomes Text "Intro", and Bookmark ends up
                        // null.
                        ModelItem?.Properties["Text"]?.SetValue(ModelItem?.Properties["Bookmark"]?.Value);
                        ModelItem?.Properties["Bookmark"]?.SetValue(null);
                    }
                    break;
                case InsertRelativeType.Bookmark:
                    if (e.RemovedItems.Cast<LocalizedEnum>().Any(le => InsertRelativeType.Text.Equals(le.Value)))
                    {
                        ModelItem?.Properties["Bookmark"]?.SetValue(ModelItem?.Properties["Text"]?.Value);
                        ModelItem?.Properties["Text"]?.SetValue(null);
                        // Occurrence is reset only when coming from Text; switching from None
                        // leaves Occurrence as it was.
                        ModelItem?.Properties["Occurrence"]?.SetValue(Occurrence.All);
                    }
                    break;
            }
        }
    }
}
