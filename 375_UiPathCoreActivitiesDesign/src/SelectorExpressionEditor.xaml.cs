/*
 * Dialog hosting an expression text box for the given activity. ModelItem and Context are set
 * before InitializeComponent so the XAML can use them. The box gets logical and keyboard focus
 * when the dialog loads.
 */
using System.Windows;
using System.Windows.Input;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.Core.Activities.Design
{
    public partial class SelectorExpressionEditor : WorkflowElementDialog
    {
        public SelectorExpressionEditor(ModelItem ownerActivity)
        {
            this.ModelItem = ownerActivity;
            this.Context = ownerActivity.GetEditingContext();
            InitializeComponent();
        }

        private void WorkflowElementDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.SelectorExpressionTextBox.Focus();
            Keyboard.Focus(this.SelectorExpressionTextBox);
        }
    }
}
