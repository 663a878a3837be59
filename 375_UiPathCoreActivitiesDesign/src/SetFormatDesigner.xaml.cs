/*
 * Designer whose button opens a format dialog seeded with the activity's current Format value.
 * Confirming writes the chosen format back to the Format property.
 */
using System;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;

namespace UiPath.Core.Activities.Design
{
    public partial class SetFormatDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public SetFormatDesigner()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ComputedValue becomes null here when it is not an IFormatProvider.
            var dlg = new SetFormatDialog(ModelItem.Properties["Format"].ComputedValue as IFormatProvider, null);
            if (dlg.ShowOkCancel())
            {
                // Runs only on OK; cancelling leaves Format as it was.
                ModelItem.Properties["Format"].SetValue(null);
                ModelItem.Properties["Format"].SetValue(dlg.SelectedFormat);
            }
        }
    }
}
