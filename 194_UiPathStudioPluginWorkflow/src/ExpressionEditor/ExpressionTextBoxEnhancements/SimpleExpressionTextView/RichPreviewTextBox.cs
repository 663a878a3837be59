using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView
{
    /// <summary>
    /// The rich preview of <see cref="SimpleExpressionTextView"/>: a rich text box whose document is
    /// bound (a rich text box's own Document cannot be), raising <see cref="DocumentChanged"/> when
    /// the bound document is replaced.
    /// </summary>
    public class RichPreviewTextBox : RichTextBox
    {
        public static readonly DependencyProperty BoundDocumentProperty = DependencyProperty.Register(
            nameof(BoundDocument), typeof(FlowDocument), typeof(RichPreviewTextBox), new PropertyMetadata(null, OnBoundDocumentChanged));

        public event EventHandler<FlowDocument> DocumentChanged;

        public FlowDocument BoundDocument
        {
            get => (FlowDocument)GetValue(BoundDocumentProperty);
            set => SetValue(BoundDocumentProperty, value);
        }

        private static void OnBoundDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (RichPreviewTextBox)d;
            var document = e.NewValue as FlowDocument;
            // A null document leaves an empty one, so the text box never shows the previous preview.
            textBox.Document = document ?? new FlowDocument();
            textBox.DocumentChanged?.Invoke(textBox, document);
        }
    }
}
