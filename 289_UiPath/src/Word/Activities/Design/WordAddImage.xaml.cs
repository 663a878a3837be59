/*
 * Designer code-behind for placing an image relative to an anchor in the document. It fills the
 * combo boxes with localized enum entries. When a model item is attached, it works out the anchor
 * type from whether Text or Bookmark is set. When the user picks another anchor type, it writes
 * that type to the model and moves or clears the anchor values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Activities.Presentation;
using System.Windows.Controls;
using UiPath.Shared;
using System.Activities.Presentation.Model;
using System.Windows.Controls.Primitives;

namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for WordAddImageDesigner.xaml
    /// </summary>
    public partial class WordAddImageDesigner
    {
        /// <summary>
        /// Holds the anchor type that the selection handler reads and writes back to the model's
        /// InsertRelativeTo property.
        /// </summary>
        public InsertRelativeType InsertRelativeTo { get; set; }

        public WordAddImageDesigner()
        {
            InitializeComponent();
            InitComboboxes();
            OccurrenceIndexEtb.ExpressionType = typeof(int?);
        }

        protected override void OnModelItemChanged(object newItem)
        {
            base.OnModelItemChanged(newItem);
            // The anchor type is worked out again each time the designer is attached to a
            // different model item.
            InitFromModelItem(newItem as ModelItem);
        }

        private void InitFromModelItem(ModelItem mi)
        {
            // Text is checked first, so it wins when both Text and Bookmark are set. A null model
            // item falls through to None.
            if(mi?.Properties["Text"]?.IsSet == true)
            {
                InsertRelativeTo = InsertRelativeType.Text;
            }else if (mi?.Properties["Bookmark"]?.IsSet == true)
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
            // The position, occurrence and anchor-type selectors all use the same display and
            // value paths. Only the anchor-type list gets its items here.
            SetLocalizationRelatedValues(new Selector[] { PositionComboBox, OccurrenceCombobox, InsertRelativeToCombobox });
            InsertRelativeToCombobox.ItemsSource = LocalizedEnum<InsertRelativeType>.GetLocalizedValues();
        }

        private void SetLocalizationRelatedValues(Selector[] selectors)
        {
            foreach (var selector in selectors)
            {
                // Each entry shows its localized Name and uses its enum Value as the selected
                // value.
                selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
                selector.SelectedValuePath = nameof(LocalizedEnum.Value);
            }
        }

        private void InsertRelativeToCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModelItem?.Properties["InsertRelativeTo"]?.SetValue(InsertRelativeTo);
            switch (InsertRelativeTo)
            {
                case InsertRelativeType.None:
                    // With no anchor, both anchor values are cleared and Occurrence goes back to
                    // All.
                    ModelItem?.Properties["Bookmark"]?.SetValue(null);
                    ModelItem?.Properties["Text"]?.SetValue(null);
                    ModelItem?.Properties["Occurrence"]?.SetValue(Occurrence.All);
                    break;
                // Switching from Bookmark to Text moves the bookmark expression into Text and
                // clears Bookmark, so what was entered is kept.
                case InsertRelativeType.Text when e.RemovedItems.Cast<LocalizedEnum>().Any(le => ((InsertRelativeType)le.Value).Equals(InsertRelativeType.Bookmark)):
                    ModelItem?.Properties["Text"]?.SetValue(ModelItem?.Properties["Bookmark"]?.Value);
                    ModelItem?.Properties["Bookmark"]?.SetValue(null);
                    break;
                // Switching from Text to Bookmark moves the value the other way and resets
                // Occurrence to All.
                case InsertRelativeType.Bookmark when e.RemovedItems.Cast<LocalizedEnum>().Any(le => ((InsertRelativeType)le.Value).Equals(InsertRelativeType.Text)):
                    ModelItem?.Properties["Bookmark"]?.SetValue(ModelItem?.Properties["Text"]?.Value);
                    ModelItem?.Properties["Text"]?.SetValue(null);
                    ModelItem?.Properties["Occurrence"]?.SetValue(Occurrence.All);
                    break;
                // Any other change leaves the anchor properties untouched, for example selecting
                // Text when Bookmark was not the removed item.
                default:
                    break;
            }
        }
    }
}
