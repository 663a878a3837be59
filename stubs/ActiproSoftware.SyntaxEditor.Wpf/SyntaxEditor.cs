// Stand-in for the commercial code editor: the control shows and edits its document's text (a text box here).
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Text;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class SyntaxEditor : TextBox
    {
        public SyntaxEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new EditorDocument(this);
        }

        public EditorDocument Document { get; }
    }

    /// <summary>The editor's document: the editable text sits between a header and a footer that are not shown.</summary>
    public class EditorDocument : ITextDocument
    {
        private readonly SyntaxEditor _editor;

        internal EditorDocument(SyntaxEditor editor)
        {
            _editor = editor;
        }

        public ISyntaxLanguage Language { get; set; }

        public string HeaderText { get; private set; } = string.Empty;

        public string FooterText { get; private set; } = string.Empty;

        public string Text
        {
            get => _editor.Text;
            set => _editor.Text = value;
        }

        public void SetHeaderAndFooterText(string headerText, string footerText)
        {
            HeaderText = headerText ?? string.Empty;
            FooterText = footerText ?? string.Empty;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>The drop-down of the symbols declared in the editor's document, for the editor it names (a combo box here).</summary>
    public class NavigableSymbolSelector : ComboBox
    {
        public static readonly System.Windows.DependencyProperty SyntaxEditorProperty = System.Windows.DependencyProperty.Register(
            nameof(SyntaxEditor), typeof(SyntaxEditor), typeof(NavigableSymbolSelector));

        public SyntaxEditor SyntaxEditor
        {
            get => (SyntaxEditor)GetValue(SyntaxEditorProperty);
            set => SetValue(SyntaxEditorProperty, value);
        }
    }
}
