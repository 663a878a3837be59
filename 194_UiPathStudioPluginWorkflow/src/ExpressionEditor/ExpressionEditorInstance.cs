using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Models;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor;

/// <summary>
/// The plug-in's expression editor: a syntax editor over the expression's text, which the hidden
/// header and footer of <see cref="EditorConfig"/> make valid code of the project's language.
/// Enter commits a single-line editor and Escape cancels a popup one; losing the focus commits.
/// </summary>
public class ExpressionEditorInstance : IExtendedExpressionEditorInstance
{
    /// <summary>Builds an instance for the setup; handed in by the service locator.</summary>
    public delegate ExpressionEditorInstance Factory(EditorSetupArgs setupArgs);

    private EditorConfig _config = new EditorConfig();
    private bool _suppressTextChange;
    private bool _hasAggregateFocus;

    public ExpressionEditorInstance(EditorSetupArgs setupArgs)
    {
        SetupArgs = setupArgs ?? throw new ArgumentNullException(nameof(setupArgs));

        Editor = new SyntaxEditor
        {
            CanSplitHorizontally = false,
            IsLineNumberMarginVisible = false,
            IsSelectionMarginVisible = false,
            IsOutliningMarginVisible = false,
        };
        Editor.Document.TextChanged += OnDocumentTextChanged;
        Editor.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
        Editor.PreviewKeyDown += OnPreviewKeyDown;

        CreateVariableCommand = new Command(CreateVariable, CanCreateVariable);
    }

    public EditorSetupArgs SetupArgs { get; }

    public SyntaxEditor Editor { get; private set; }

    /// <summary>The configuration of the current opening.</summary>
    public EditorConfig Config => _config;

    public Control HostControl => Editor;

    /// <summary>
    /// Creates a variable named after the selected text (or the whole text): offered when the setup
    /// manages variables, the opening has a variables session and the editor is editable.
    /// </summary>
    public ICommand CreateVariableCommand { get; }

    public event EventHandler TextChanged;

    public event EventHandler TextCommitted;

    public event EventHandler EditingCanceled;

    public event EventHandler GotAggregateFocus;

    public event EventHandler LostAggregateFocus;

    public event EventHandler Closing;

    /// <summary>Raised when a popup that the editor opened (the create variable popup) closes.</summary>
    public event EventHandler PopupClosed;

    /// <summary>
    /// Opens the editor on a new text: the header and footer wrap it, and the size, read-only state
    /// and line handling follow the configuration. Loading the text is not reported as an edit.
    /// </summary>
    public void OpenEditor(EditorConfig config)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));

        Editor.Document.SetHeaderAndFooterText(config.Header, config.Footer);
        Editor.AcceptsReturn = config.IsMultiLine;
        Editor.IsEnabled = config.IsEnabled;
        Editor.ToolTip = string.IsNullOrEmpty(config.Watermark) ? null : config.Watermark;
        Editor.VerticalContentAlignment = config.WatermarkAtTop ? VerticalAlignment.Top : VerticalAlignment.Center;
        MaxLines = config.MaxLines;

        _suppressTextChange = true;
        try
        {
            Editor.Document.SetText(TextChangeTypes.Custom, config.InitialText ?? string.Empty);
        }
        finally
        {
            _suppressTextChange = false;
        }
    }

    /// <summary>
    /// Detaches the editor; the instance can't be opened again afterwards.
    /// </summary>
    public void Unload()
    {
        if (Editor == null)
        {
            return;
        }

        Editor.Document.TextChanged -= OnDocumentTextChanged;
        Editor.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
        Editor.PreviewKeyDown -= OnPreviewKeyDown;
        Editor = null;
    }

    public string Text
    {
        get => Editor?.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline) ?? string.Empty;
        set => Editor?.Document.SetText(TextChangeTypes.Custom, value ?? string.Empty);
    }

    public ScrollBarVisibility VerticalScrollBarVisibility
    {
        get => Editor.VerticalScrollBarVisibility;
        set => Editor.VerticalScrollBarVisibility = value;
    }

    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
        get => Editor.HorizontalScrollBarVisibility;
        set => Editor.HorizontalScrollBarVisibility = value;
    }

    public int MinLines
    {
        get => Editor.MinLines;
        set => Editor.MinLines = Math.Max(1, value);
    }

    /// <summary>0 (or less) leaves the editor unbounded.</summary>
    public int MaxLines
    {
        get => Editor.MaxLines;
        set => Editor.MaxLines = value > 0 ? value : int.MaxValue;
    }

    public bool HasAggregateFocus => _hasAggregateFocus;

    public bool AcceptsReturn
    {
        get => Editor.AcceptsReturn;
        set => Editor.AcceptsReturn = value;
    }

    public bool AcceptsTab
    {
        get => Editor.AcceptsTab;
        set => Editor.AcceptsTab = value;
    }

    public void Focus() => Editor?.Focus();

    public void ClearSelection() => Editor?.Select(Editor.CaretIndex, 0);

    public void Close()
    {
        Closing?.Invoke(this, EventArgs.Empty);
        Unload();
    }

    public string GetCommittedText() => Text;

    public bool CanCut() => Editor != null && !Editor.IsReadOnly && Editor.SelectionLength > 0;

    public bool Cut()
    {
        if (!CanCut())
        {
            return false;
        }

        Editor.Cut();
        return true;
    }

    public bool CanCopy() => Editor != null && Editor.SelectionLength > 0;

    public bool Copy()
    {
        if (!CanCopy())
        {
            return false;
        }

        Editor.Copy();
        return true;
    }

    public bool CanPaste() => Editor != null && !Editor.IsReadOnly && Clipboard.ContainsText();

    public bool Paste()
    {
        if (!CanPaste())
        {
            return false;
        }

        Editor.Paste();
        return true;
    }

    public bool CanUndo() => Editor?.CanUndo == true;

    public bool Undo() => CanUndo() && Editor.Undo();

    public bool CanRedo() => Editor?.CanRedo == true;

    public bool Redo() => CanRedo() && Editor.Redo();

    // The completion, parameter and quick info popups come from the syntax language, which this
    // editor does not parse: none is offered.
    public bool CanCompleteWord() => false;

    public bool CompleteWord() => false;

    public bool CanGlobalIntellisense() => false;

    public bool GlobalIntellisense() => false;

    public bool CanParameterInfo() => false;

    public bool ParameterInfo() => false;

    public bool CanQuickInfo() => false;

    public bool QuickInfo() => false;

    public bool CanIncreaseFilterLevel() => false;

    public bool IncreaseFilterLevel() => false;

    public bool CanDecreaseFilterLevel() => false;

    public bool DecreaseFilterLevel() => false;

    private bool CanCreateVariable() =>
        SetupArgs.SupportsVariablesManagement && _config.VariablesSession != null && Editor != null && !Editor.IsReadOnly;

    private void CreateVariable()
    {
        var selected = Editor.SelectedText;
        var name = (string.IsNullOrWhiteSpace(selected) ? Text : selected).Trim();
        _config.VariablesSession.ShowCreateVariable(name, () => PopupClosed?.Invoke(this, EventArgs.Empty));
    }

    private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e)
    {
        if (_suppressTextChange)
        {
            return;
        }

        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        _hasAggregateFocus = e.NewValue is true;
        if (_hasAggregateFocus)
        {
            GotAggregateFocus?.Invoke(this, EventArgs.Empty);
            return;
        }

        LostAggregateFocus?.Invoke(this, EventArgs.Empty);
        TextCommitted?.Invoke(this, EventArgs.Empty);
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape && _config.IsPopup)
        {
            e.Handled = true;
            EditingCanceled?.Invoke(this, EventArgs.Empty);
        }
        else if (e.Key == Key.Enter && !_config.IsMultiLine && Keyboard.Modifiers == ModifierKeys.None)
        {
            e.Handled = true;
            TextCommitted?.Invoke(this, EventArgs.Empty);
        }
    }
}
