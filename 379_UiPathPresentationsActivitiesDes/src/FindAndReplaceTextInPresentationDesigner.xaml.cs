/*
 * Keeps the Whole Words Only checkbox consistent with the SearchFor argument on the designed
 * activity. The designer subscribes to the ModelItem's PropertyChanged when the item is assigned
 * and unsubscribes on unload. A SearchFor literal that contains any non-letter, non-digit
 * character unchecks and disables the checkbox. Any attempt to set WholeWordsOnly to true while
 * the checkbox is disabled is reverted to false.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Presentations.Activities.Design
{
    public partial class FindAndReplaceTextInPresentationDesigner : ActivityDesigner
    {
        private const string SearchForPropertyName = "SearchFor";
        private const string WholeWordsOnlyPropertyName = "WholeWordsOnly";

        public FindAndReplaceTextInPresentationDesigner()
        {
            InitializeComponent();
            // Unloading is the only place the ModelItem subscription is removed, so skipping this
            // would leave the handler attached to the model item after the view is gone.
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (ModelItem != null)
            {
                ModelItem.PropertyChanged -= ModelItemOnPropertyChanged;
            }

            // Detaches itself so a designer that is loaded and unloaded again does not build up
            // extra handlers.
            Unloaded -= OnUnloaded;
        }

        protected override void OnModelItemChanged(object newItem)
        {
            base.OnModelItemChanged(newItem);
            if (ModelItem != null)
            {
                // Removing before adding keeps the handler from being registered twice when the
                // same item is assigned again.
                ModelItem.PropertyChanged -= ModelItemOnPropertyChanged;
            }

            if (newItem is ModelItem newModelItem)
            {
                newModelItem.PropertyChanged += ModelItemOnPropertyChanged;
            }
        }

        private void ModelItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SearchForPropertyName)
            {
                var textPropertyValue = ModelItem.Properties[SearchForPropertyName]?.ComputedValue as InArgument<string>;
                // Only a literal's text can be inspected at design time, so variables and other
                // expressions leave the checkbox enabled. For example, "foo bar" disables it
                // because of the space, while "foo123" keeps it enabled.
                if (textPropertyValue?.Expression is Literal<string> literal && literal.Value.Any(c => !char.IsLetterOrDigit(c)))
                {
                    WholeWordsOnlyCb.IsChecked = false;
                    WholeWordsOnlyCb.IsEnabled = false;
                }
                else
                {
                    WholeWordsOnlyCb.IsEnabled = true;
                }
            }
            else if (e.PropertyName == WholeWordsOnlyPropertyName && !WholeWordsOnlyCb.IsEnabled)
            {
                var isWholeOnlyChecked = ModelItem.Properties[WholeWordsOnlyPropertyName]?.ComputedValue;
                if (isWholeOnlyChecked is bool b && b)
                {
                    // Forces the model back to false so it matches the disabled checkbox. The
                    // resulting change event reads false and does nothing, so this cannot loop.
                    ModelItem.Properties[e.PropertyName]?.SetValue(false);
                }
            }
        }
    }
}
