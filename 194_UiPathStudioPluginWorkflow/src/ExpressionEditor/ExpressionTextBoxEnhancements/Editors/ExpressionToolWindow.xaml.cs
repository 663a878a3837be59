/*
 * Base dialog window for expression tools. It sizes itself from subclass overrides and shows the
 * content from GetContent. It asks a BaseExpressionToolWindowViewModel found as DataContext
 * whether OK or cancel may close it. Enter on a button clicks it only when pressed and released on
 * that same button.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors
{
    public abstract partial class ExpressionToolWindow : Window
    {
        /// <summary>
        /// A negative value leaves the XAML size unchanged.
        /// </summary>
        protected virtual int DesiredWidth => -1;
        protected virtual int DesiredHeight => -1;

        private readonly object _content;
        /// <summary>
        /// Set just before OK or Cancel closes the window. The Closing handler then does not ask
        /// the view model a second time.
        /// </summary>
        private bool _closeAlreadyHandled;

        protected object LastEnterKeyDownSender { get; set; }
        protected virtual bool ShouldSizeToContent => false;

        protected ExpressionToolWindow()
        {
            InitializeComponent();
            InitWindow();
        }

        protected ExpressionToolWindow(object content)
        {
            _content = content;
            InitializeComponent();
            InitWindow();
        }

        private void InitWindow()
        {
            // Sizing to content takes priority, and the desired width and height are then ignored.
            if (ShouldSizeToContent)
            {
                SizeToContent = SizeToContent.WidthAndHeight;
            }
            else
            {
                if (DesiredWidth >= 0)
                {
                    Width = DesiredWidth;
                }

                if (DesiredHeight >= 0)
                {
                    Height = DesiredHeight;
                }
            }

            // GetContent is virtual and called from the constructor. Subclass overrides run before
            // their own constructors, so they must not rely on subclass fields.
            ContentHost.Content = GetContent();
            Loaded += ExpressionToolWindow_Loaded;
            Closing += ExpressionToolWindow_Closing;
        }

        private void ExpressionToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ContentHost.Focus();
        }

        private void ExpressionToolWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_closeAlreadyHandled)
            {
                return;
            }

            // Covers closing by other means, such as the title bar close button. OnCancelOrClose
            // returning false keeps the window open.
            if (DataContext is BaseExpressionToolWindowViewModel viewModel)
            {
                if (!viewModel.OnCancelOrClose())
                {
                    e.Cancel = true;
                }
            }
        }

        protected virtual object GetContent()
        {
            return _content;
        }

        protected void OK_Click(object sender, RoutedEventArgs e)
        {
            // Guards the click raised from the Enter key handler, which is not blocked by a
            // disabled button.
            if (!OKButton.IsEnabled)
            {
                e.Handled = true;
                return;
            }

            // With no matching view model, OK simply closes.
            bool success = true;

            if (this.DataContext is BaseExpressionToolWindowViewModel viewModel)
            {
                success = viewModel.OnConfirmed();
            }

            if (success)
            {
                _closeAlreadyHandled = true;
                Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // With no matching view model, Cancel simply closes.
            var success = true;

            if (this.DataContext is BaseExpressionToolWindowViewModel viewModel)
            {
                success = viewModel.OnCancelOrClose();
            }

            if (success)
            {
                _closeAlreadyHandled = true;
                Close();
            }
        }

        private void Button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LastEnterKeyDownSender = sender;
                // Marks Enter as handled so the button's own Enter handling does not click it. The
                // click is raised on key up instead.
                e.Handled = true;
            }
        }

        private void Button_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The click fires only if Enter went down on this same button.
                if (LastEnterKeyDownSender == sender)
                {
                    (sender as Button)?.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }

                e.Handled = true;
            }
            // Cleared after every key up, so a later release of a different key cannot trigger a
            // click.
            LastEnterKeyDownSender = null;
        }
    }
}
