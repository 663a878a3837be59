/*
 * Shows a modal message dialog built from IMessageSettings and reports the chosen button as a
 * MessageBoxResult. Show creates the window under the given owner and attaches a
 * MessageBoxViewModel that holds a reference to the window. It then fills the text block with the
 * formatted message and blocks in ShowDialog. Afterwards it returns the result stored through the
 * DialogResult property. Escape is passed to the view model's OnReject.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    internal partial class MessageBoxWindow: Window, IDialogWindow
    {
        internal MessageBoxWindow()
        {
            InitializeComponent();
        }

        private MessageBoxResult _dialogResult;
        /// <summary>
        /// Hides Window.DialogResult: the full result is kept in the field, and the WPF bool is set
        /// to true only for Yes or OK, so No or Cancel gives false.
        /// </summary>
        public new MessageBoxResult DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                base.DialogResult = value == MessageBoxResult.Yes || value == MessageBoxResult.OK;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                e.Handled = ((DataContext as MessageBoxViewModel)?.OnReject()) ?? false;

            base.OnPreviewKeyDown(e);
        }

        public static MessageBoxResult Show(IMessageSettings settings)
        {

            var dialog = new MessageBoxWindow()
            {
                Owner = settings.Owner
            };
            dialog.DataContext = new MessageBoxViewModel(dialog, settings);
            dialog.textBlock.SetFormattedText(settings.Message);

            dialog.ShowDialog();
            // If nothing set the result, the field keeps its default value, MessageBoxResult.None.
            return dialog.DialogResult;
        }
    }
}
