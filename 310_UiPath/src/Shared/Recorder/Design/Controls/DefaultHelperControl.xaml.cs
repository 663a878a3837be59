using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;

namespace UiPath.Shared.Recorder.Design.Controls
{
    /// <summary>
    /// Default helper control displayed together with highlight window when recording a UI Element.
    /// </summary>
    internal sealed partial class DefaultHelperControl : UserControl, ISelectionControl
    {
        private readonly IDefaultHelperControlViewModel _viewModel;

        /// <inheritdoc />
        public object Target { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultHelperControl"/> class.
        /// </summary>
        public DefaultHelperControl(IDefaultHelperControlViewModel viewModel)
        {
            // The control registers itself with the view model before InitializeComponent so
            // bindings see a complete view model.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _viewModel.Control = this;
            DataContext = _viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Confirm maps to Stop, which ends selection and keeps the result, while Cancel discards
        /// it.
        /// </summary>
        private void ConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            _viewModel.Stop();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            _viewModel.Cancel();
        }

        private void PauseButtonClick(object sender, RoutedEventArgs e) => _viewModel.Pause();
    }
}
