/*
 * Code-behind for a wizard window that drives an AddAppAndScreenViewModel. It picks up the view
 * model whenever the DataContext changes and reports each page change to it. Finish awaits Save,
 * then closes with a true dialog result; Cancel closes with false. Height follows the content once
 * the window has rendered.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Wizard;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.ObjectBrowser.ViewModels;


namespace UiPath.Studio.ObjectBrowser.Views.Dialogs
{
    public partial class AddAppAndScreenWizard : BaseWindow
    {
        AddAppAndScreenViewModel _viewModel;

        public AddAppAndScreenWizard()
        {
            InitializeComponent();
            DataContextChanged += AddAppAndScreenWizard_DataContextChanged;
        }

        private void AddAppAndScreenWizard_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any DataContext of another type leaves this null.
            _viewModel = this.DataContext as AddAppAndScreenViewModel;
        }

        private async void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            // DialogResult and Close run only after Save completes; if Save throws, they are
            // skipped.
            await _viewModel.Save();
            DialogResult = true;
            Close();
        }

        private void Wizard_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BaseWindow_ContentRendered(object sender, EventArgs e)
        {
            SizeToContent = SizeToContent.Height;
        }

        private void Wizard_SelectedPageChanged(object sender, WizardSelectedPageChangeEventArgs e)
        {
            _viewModel?.OnPageChanged();
        }
    }
}
