/*
 * A RichTextBox whose content can be set through binding as an RTF string. Each change to
 * RtfContent replaces the whole document by loading the text as RTF, and edits made in the box do
 * not flow back into RtfContent.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public class BindableRichTextBox : RichTextBox
    {
        public static DependencyProperty RtfContentProperty = DependencyProperty.Register(
        "RtfContent",
        typeof(string),
        typeof(BindableRichTextBox),
        new PropertyMetadata(OnRtfContentChange));

        public string RtfContent
        {
            get => (string)GetValue(RtfContentProperty);
            set => SetValue(RtfContentProperty, value);
        }

        public static void OnRtfContentChange(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(dependencyObject is System.Windows.Controls.RichTextBox richTextBox))
                return;

            string newContent = eventArgs.NewValue as string;
            // The range spans the whole document, so Load replaces all existing content. The
            // string is passed in as UTF-8 bytes.
            TextRange textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart,
                richTextBox.Document.ContentEnd);
            textRange.Load(new MemoryStream(Encoding.UTF8.GetBytes(newContent)), System.Windows.DataFormats.Rtf);
        }
    }
}
