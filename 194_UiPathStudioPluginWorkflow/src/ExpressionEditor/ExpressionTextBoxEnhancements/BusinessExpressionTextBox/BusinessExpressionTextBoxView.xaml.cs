/*
 * Code-behind for a view that shows an expression activity editor replaced by a component
 * provider's enhanced editor, with a decorator control next to it. When ExpressionEditor changes,
 * the static callback asks ComponentProvider for both pieces and falls back to a "not found" text
 * block. The callback also hides the decorator for read-only editors and copies the editor
 * content's DataContext onto the view. A click activates the decorator. A double-click first tries
 * the popup button view model's default command and otherwise falls back to the same activation.
 * Both do nothing when the editor is read-only.
 */
using System.Activities.Presentation.Expressions;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox
{
    public partial class BusinessExpressionTextBoxView
    {
        /// <summary>
        /// Must be set before ExpressionEditor, because the change callback calls it with no null
        /// check.
        /// </summary>
        public static readonly DependencyProperty ComponentProviderProperty = DependencyProperty.Register(nameof(ComponentProvider), typeof(ICustomExpressionTextBoxComponentProvider), typeof(BusinessExpressionTextBoxView));

        public ICustomExpressionTextBoxComponentProvider ComponentProvider
        {
            get => (ICustomExpressionTextBoxComponentProvider)GetValue(ComponentProviderProperty);
            set => SetValue(ComponentProviderProperty, value);
        }

        /// <summary>
        /// The change callback rebuilds both content areas whenever the editor is replaced.
        /// </summary>
        public static readonly DependencyProperty ExpressionEditorProperty =
            DependencyProperty.Register(nameof(ExpressionEditor),
                typeof(ExpressionActivityEditor),
                typeof(BusinessExpressionTextBoxView), new PropertyMetadata(UpdateExpressionEditor));

        public ExpressionActivityEditor ExpressionEditor
        {
            get => (ExpressionActivityEditor)GetValue(ExpressionEditorProperty);
            set => SetValue(ExpressionEditorProperty, value);
        }

        public Command ClickCommand { get; }
        public Command DoubleClickCommand { get; }

        public BusinessExpressionTextBoxView()
        {
            InitializeComponent();
            ClickCommand = new Command(OnClick);
            DoubleClickCommand = new Command(OnDoubleClick);
        }

        /// <summary>
        /// ExpressionEditor must be non-null here, since IsReadOnly is read directly.
        /// </summary>
        private void OnDoubleClick()
        {
            if (!ExpressionEditor.IsReadOnly)
            {
                if (EditorDecorator.Content is ExpressionEditorDecoratorControl decorator)
                {
                    // A successful default command ends the gesture; otherwise it falls through to
                    // the single-click activation.
                    if (decorator.DataContext is IExpressionPopupButtonViewModel vm && vm.TryExecuteDefaultCommand())
                    {
                        return;
                    }
                }

                OnClick();
            }
        }

        private void OnClick()
        {
            if (!ExpressionEditor.IsReadOnly)
            {
                (EditorDecorator.Content as ExpressionEditorDecoratorControl)?.Activate();
            }
        }

        /// <summary>
        /// When ExpressionEditor becomes null, the existing content is kept and only visibility and
        /// DataContext are recomputed.
        /// </summary>
        private static void UpdateExpressionEditor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bExpressionTextBox = (BusinessExpressionTextBoxView)d;

            if (bExpressionTextBox.ExpressionEditor != null)
            {
                // Override the content with our custom editor
                bExpressionTextBox.ActualEditor.Content =  bExpressionTextBox.ComponentProvider.GetEnhancedEditorFor(bExpressionTextBox.ExpressionEditor) ?? CannotCreateElementPlaceholder();
                bExpressionTextBox.EditorDecorator.Content = bExpressionTextBox.ComponentProvider.GetEditorDecoratorFor(bExpressionTextBox.ExpressionEditor) ?? CannotCreateElementPlaceholder();
            }

            // ?? binds tighter than ?:, so a null editor counts as not read-only and the decorator
            // stays Visible.
            bExpressionTextBox.EditorDecorator.Visibility = bExpressionTextBox.ExpressionEditor?.IsReadOnly ?? false ? Visibility.Collapsed : Visibility.Visible;

            // Used for search highlight
            bExpressionTextBox.DataContext = (bExpressionTextBox.ActualEditor.Content as FrameworkElement)?.DataContext;
        }

        /// <summary>
        /// Fallback shown when the provider returns null for either content area.
        /// </summary>
        private static FrameworkElement CannotCreateElementPlaceholder()
        {
            return new TextBlock { Text = strings.ExpressionTextBox_EditorNotFound };
        }
    }
}
