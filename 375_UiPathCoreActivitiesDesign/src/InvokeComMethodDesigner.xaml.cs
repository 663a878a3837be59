/*
 * Activity designer whose button handler opens the standard dynamic argument dialog, titled Method
 * Parameters, on the activity's Arguments dictionary.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for InvokeComMethodDesigner.xaml
    /// </summary>
    public partial class InvokeComMethodDesigner : ActivityDesigner
    {
        public InvokeComMethodDesigner()
        {
            InitializeComponent();
        }

        private void DefineArgsButton_Click(object sender, RoutedEventArgs e)
        {
            var argsModelItem = ModelItem.Properties["Arguments"].Dictionary;

            var dynamicArugmentDesigner = new DynamicArgumentDesignerOptions()
            {
                Title = "Method Parameters"
            };

            // The named scope batches every change the dialog makes. Complete commits them
            // together when the dialog returns true; Revert undoes them all, so a cancelled dialog
            // leaves Arguments as it was.
            using (var modifier = argsModelItem.BeginEdit("ArgumentsEditing"))
            {
                bool flag = DynamicArgumentDialog.ShowDialog(ModelItem, argsModelItem, Context, ModelItem.View, dynamicArugmentDesigner);
                if (flag)
                {
                    modifier.Complete();
                }
                else
                {
                    modifier.Revert();
                }
            }
        }

    }
}
