// Stand-in for the commercial code editor: the control shows and edits its document's text (a text box here).
using System;
using System.IO;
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
            ActiveView = new EditorView(this);
            EditorCommands.Register(this);
        }

        public IEditorView ActiveView { get; }

        public EditorDocument Document { get; }

        /// <summary>What lies under the point: the text area and its line (the text box has no margins).</summary>
        public IHitTestResult HitTest(System.Windows.Point point)
        {
            var index = GetCharacterIndexFromPoint(point, true);
            if (index < 0)
            {
                return new HitTestResult { Type = HitTestResultType.None, Snapshot = Document.CurrentSnapshot };
            }

            var lineIndex = GetLineIndexFromCharacterIndex(index);
            var start = GetCharacterIndexFromLineIndex(lineIndex);
            var text = GetLineText(lineIndex) ?? string.Empty;
            return new HitTestResult { Type = HitTestResultType.ViewTextArea, Snapshot = Document.CurrentSnapshot, ViewLine = new TextViewLine(this, lineIndex, start, start + (text.Length - text.TrimStart().Length)) };
        }

        public bool IsDocumentReadOnly
        {
            get => IsReadOnly;
            set => IsReadOnly = value;
        }

        // The editor's display options: kept, with no margin, outlining or split drawn by the text box.
        public bool IsLineNumberMarginVisible { get; set; }

        public bool IsSelectionMarginVisible { get; set; }

        public bool AreLineModificationMarksVisible { get; set; }

        public bool IsDelimiterHighlightingEnabled { get; set; }

        public bool IsOutliningMarginVisible { get; set; }

        public bool CanScrollPastDocumentEnd { get; set; }

        public bool CanSplitHorizontally { get; set; }

        public bool IsWhitespaceVisible { get; set; }

        public bool IsCurrentLineHighlightingEnabled { get; set; }

        public bool AreIndentationGuidesVisible { get; set; }

        public bool IsIndicatorMarginVisible { get; set; }

        /// <summary>How much the text is magnified (1 is its normal size).</summary>
        public double ZoomLevel { get; set; } = 1.0;

        /// <summary>Raised when the selection (or the caret) of a view changed.</summary>
        public event EventHandler<EditorViewSelectionEventArgs> ViewSelectionChanged;

        protected override void OnSelectionChanged(System.Windows.RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ViewSelectionChanged?.Invoke(this, new EditorViewSelectionEventArgs(ActiveView));
        }

        /// <summary>Raised when the document's modified flag changes.</summary>
        public event System.Windows.RoutedEventHandler DocumentIsModifiedChanged;

        internal void RaiseDocumentIsModifiedChanged() => DocumentIsModifiedChanged?.Invoke(this, new System.Windows.RoutedEventArgs());

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Document.OnEditorTextChanged();
        }
    }

    /// <summary>The editor's document: the editable text sits between a header and a footer that are not shown.</summary>
    public class EditorDocument : IEditorDocument
    {
        private bool _isModified;
        private bool _settingText;

        private readonly SyntaxEditor _editor;

        internal EditorDocument(SyntaxEditor editor)
        {
            _editor = editor;
        }

        public ISyntaxLanguage Language { get; set; }

        public string Text
        {
            get => _editor.Text;
            set => _editor.Text = value;
        }

        public string FileName { get; set; }

        public ActiproSoftware.Text.Tagging.Implementation.IndicatorManager IndicatorManager { get; } = new ActiproSoftware.Text.Tagging.Implementation.IndicatorManager();

        public bool IsReadOnly
        {
            get => _editor.IsReadOnly;
            set => _editor.IsReadOnly = value;
        }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    _editor.RaiseDocumentIsModifiedChanged();
                }
            }
        }

        public ITextSnapshot CurrentSnapshot => new TextSnapshot(this, Text);

        /// <summary>What the language's parser (its IParser service) made of the text: null until a parse ran.</summary>
        public ActiproSoftware.Text.Parsing.IParseData ParseData { get; private set; }

        /// <summary>Whether the tab key inserts spaces.</summary>
        public bool AutoConvertTabsToSpaces { get; set; }

        /// <summary>The number of columns of a tab.</summary>
        public int TabSize { get; set; } = 4;

        public ActiproSoftware.Text.ITextChange CreateTextChange(string type, object options) =>
            new ActiproSoftware.Text.Implementation.TextChange(() => Text, text =>
            {
                if (IsReadOnly)
                {
                    return false;
                }

                Text = text;
                return true;
            });

        public bool ReplaceText(string type, TextRange textRange, string text)
        {
            var change = CreateTextChange(type, null);
            change.ReplaceText(textRange, text);
            return change.Apply();
        }

        /// <summary>Parses the text now (no background dispatcher here) when the language has a parser.</summary>
        public void QueueParseRequest()
        {
            var parser = Language?.GetService<ActiproSoftware.Text.Parsing.IParser>();
            if (parser == null)
            {
                return;
            }

            ParseData = parser.Parse(new ActiproSoftware.Text.Parsing.Implementation.ParseRequest(FileName, CurrentSnapshot));
            ParseDataChanged?.Invoke(this, new ActiproSoftware.Text.Parsing.ParseDataPropertyChangedEventArgs());
        }

        public event EventHandler<TextSnapshotChangingEventArgs> TextChanging;

        public event EventHandler<ActiproSoftware.Text.Parsing.ParseDataPropertyChangedEventArgs> ParseDataChanged;

        public PropertyDictionary Properties { get; } = new PropertyDictionary();

        public event EventHandler<TextSnapshotChangedEventArgs> TextChanged;

        /// <summary>Replaces the whole text (the change type names it in the undo history, which is not kept here).</summary>
        public void SetText(string changeType, string text) => SetText(text);

        public void SetText(string text)
        {
            _settingText = true;
            try
            {
                Text = text ?? string.Empty;
            }
            finally
            {
                _settingText = false;
            }
        }

        public LineTerminator LoadFile(string path)
        {
            var text = File.ReadAllText(path);
            SetText(text);
            FileName = path;
            IsModified = false;
            return text.Contains("\r\n") ? LineTerminator.CarriageReturnNewline : LineTerminator.Newline;
        }

        public void SaveFile(string path, LineTerminator lineTerminator)
        {
            File.WriteAllText(path, CurrentSnapshot.GetText(lineTerminator));
            FileName = path;
            IsModified = false;
        }

        internal void OnEditorTextChanged()
        {
            if (!_settingText)
            {
                IsModified = true;
            }

            TextChanged?.Invoke(this, new TextSnapshotChangedEventArgs());
        }

        public void SetHeaderAndFooterText(string headerText, string footerText)
        {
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
