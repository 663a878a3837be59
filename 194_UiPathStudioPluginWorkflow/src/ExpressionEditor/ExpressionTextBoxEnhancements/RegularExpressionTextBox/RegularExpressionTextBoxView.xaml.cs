/*
 * Replaces an ExpressionTextBox's content with a custom view that re-hosts the box's own
 * ExpressionActivityEditor next to a decorator from the component provider. After ApplyTo, the
 * editor's Expression is rebound two-way to the ExpressionTextBox each time the editor loads. When
 * the box loses logical focus, the native editor's editing state is reset to idle.
 */
using System.Collections.Generic;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ReflectionMagic;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox
{
    public partial class RegularExpressionTextBoxView : UserControl
    {
        /// <summary>
        /// Each pair names an ExpressionTextBox property and the editor dependency property bound
        /// to it; Expression is the only entry.
        /// </summary>
        private readonly IEnumerable<(string propertyName, DependencyProperty editorDependencyProperty)> EtbToEditorCriticalMappings = new[]
        {
            (nameof(ExpressionTextBox.Expression), ExpressionActivityEditor.ExpressionProperty),
        };
        private readonly ICustomExpressionTextBoxComponentProvider _componentProvider;

        /// <summary>
        /// Lets callers check whether the custom view is already in place.
        /// </summary>
        public static bool IsAppliedTo(ExpressionTextBox etb)
        {
            return etb.Content is RegularExpressionTextBoxView;
        }

        public static void ApplyTo(ExpressionTextBox etb, ICustomExpressionTextBoxComponentProvider componentProvider)
        {
            // The editor is taken before Content is replaced. WPF allows an element only one
            // logical parent, so the new view can host the editor only after the box has let go of
            // it. If the content is not an ExpressionActivityEditor, the custom view still
            // replaces it but hosts no editor.
            var underlyingEditor = etb.Content as ExpressionActivityEditor;

            var customView = new RegularExpressionTextBoxView(componentProvider);
            etb.Content = customView;
            
            customView.UpdateWithEditor(underlyingEditor, etb);
        }

        protected RegularExpressionTextBoxView(ICustomExpressionTextBoxComponentProvider componentProvider)
        {
            InitializeComponent();

            _componentProvider = componentProvider;
        }

        private void UpdateCriticalBindings(ExpressionActivityEditor editor)
        {
            var parentETB = ExpressionTextBoxUtils.GetParentETB(editor);

            // Without a parent ExpressionTextBox there is nothing to bind to.
            if (parentETB == null)
            {
                return;
            }

            foreach ((string propertyName, DependencyProperty editorDependencyProperty) item in EtbToEditorCriticalMappings)
            {
                var b = new Binding();

                b.Source = parentETB;
                b.Path = new PropertyPath(item.propertyName);
                b.Mode = BindingMode.TwoWay;

                // Any existing binding is cleared first, so the editor ends up with exactly this
                // one two-way binding to the parent box.
                BindingOperations.ClearBinding(editor, item.editorDependencyProperty);
                BindingOperations.SetBinding(editor, item.editorDependencyProperty, b);
            }
        }

        /// <summary>
        /// Hosts the underlying editor control together with its decorator.
        /// </summary>
        /// <param name="editor">TextualExpressionEditor</param>
        /// <param name="parent">Custom ExpressionTextBox</param>
        private void UpdateWithEditor(ExpressionActivityEditor editor, ExpressionTextBox parent)
        {
            if (editor == null || parent == null)
            {
                return;
            }

            // We host the underlying editor inside our own view.
            ActualEditor.Content = editor;
            // We create our own decorator.
            EditorDecorator.Content = _componentProvider.GetEditorDecoratorFor(editor);

            // Share the editor's data context.
            DataContext = editor.DataContext;

            // Bindings are set on every Loaded event of the editor, not here.
            editor.Loaded += InnerEditorLoaded;
            parent.EditorLostLogicalFocus += ParentLostLogicalFocus;
        }

        private void InnerEditorLoaded(object sender, RoutedEventArgs e)
        {
            var editor = sender as ExpressionActivityEditor;
            if (editor != null)
            { UpdateCriticalBindings(editor); }
        }

        private void ParentLostLogicalFocus(object sender, RoutedEventArgs e)
        {
            // Senders that are not an ExpressionTextBox, or whose native editor is not a
            // TextualExpressionEditor, are ignored.
            var parent = sender as ExpressionTextBox;
            if (parent != null)
            {
                var nativeEditor = ExpressionTextBoxUtils.GetNativeEditor(parent) as TextualExpressionEditor;
                if (nativeEditor != null)
                {
                    // Make sure that the editor is not left in state "Changed" once it loses focus.
                    ((dynamic)nativeEditor.AsDynamic()).EditingState = EditingState.Idle;  
                }
            }
        }
    }
}
