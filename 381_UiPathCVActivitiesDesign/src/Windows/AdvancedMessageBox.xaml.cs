using System.Windows;
using UiPath.CV.Activities.Design.ViewModels;

namespace UiPath.CV.Activities.Design.Windows
{
    /// <summary>
    /// A message box whose text can be copied; OK closes it with the view model's result.
    /// </summary>
    public partial class AdvancedMessageBox : Window
    {
        public AdvancedMessageBox(AdvancedMessageBoxViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.Completed += (sender, e) => DialogResult = viewModel.Result;
        }
    }
}
