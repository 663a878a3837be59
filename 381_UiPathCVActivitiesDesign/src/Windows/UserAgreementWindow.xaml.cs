using System;
using System.Windows;
using UiPath.CV.Activities.Design.ViewModels;

namespace UiPath.CV.Activities.Design.Windows
{
    /// <summary>
    /// The terms to accept, with their links; closes when the user accepts or rejects.
    /// </summary>
    public partial class UserAgreementWindow : Window
    {
        private readonly UserAgreementViewModel _viewModel;

        public UserAgreementWindow(UserAgreementViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            // The view model outlives the window (the agreement service asks again with it).
            viewModel.Completed += OnCompleted;
            Closed += (sender, e) => _viewModel.Completed -= OnCompleted;
        }

        private void OnCompleted(object sender, EventArgs e) => Close();
    }
}
