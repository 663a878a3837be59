using System;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Models;
using UiPath.Project;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Host adapter for the C# and VB.NET editors. Wraps the existing
/// <see cref="ExpressionEditorInstance"/> machinery: the widget's text becomes the
/// active user document, paired with a hidden method-body header / footer, which
/// is what gives the editor its C# / VB.NET IntelliSense. No variables session
/// is attached.
/// </summary>
internal sealed class DotNetEditorHost : ICodeEditorHost
{
    private readonly ExpressionEditorInstance.Factory _instanceFactory;
    private readonly MethodBodyHeaderBuilder _headerBuilder;

    private ExpressionEditorInstance _instance;
    private bool _suppressTextChange;

    public DotNetEditorHost(
        ExpressionEditorInstance.Factory instanceFactory,
        MethodBodyHeaderBuilder headerBuilder)
    {
        _instanceFactory = instanceFactory ?? throw new ArgumentNullException(nameof(instanceFactory));
        _headerBuilder = headerBuilder ?? throw new ArgumentNullException(nameof(headerBuilder));
    }

    /// <inheritdoc />
    public SyntaxEditor Editor => _instance?.Editor;

    /// <inheritdoc />
    public System.Windows.FrameworkElement HostControl => _instance?.HostControl;

    /// <inheritdoc />
    public event EventHandler TextChanged;

    /// <inheritdoc />
    public event EventHandler TextCommitted;

    /// <inheritdoc />
    public void Open(CodeEditorHostConfig config)
    {
        // The instance is created once per host; later calls reuse it and only reopen the editor
        // with fresh text, header and footer.
        if (_instance is null)
        {
            CreateInstance(config);
        }
        else if (_instance.Editor.Document is null)
        {
            // Instance partially unloaded; nothing to open.
            return;
        }

        // The prelude and postscript wrap the text as a method body; for an unrecognised language
        // both are empty.
        var (prelude, postscript) = _headerBuilder.Build(
            config.LanguageId, config.Arguments, config.ImportedNamespaces);

        // Suppressed while opening so loading the initial text does not reach subscribers as a
        // user edit.
        _suppressTextChange = true;
        try
        {
            _instance.OpenEditor(new EditorConfig
            {
                InitialText = config.Text ?? string.Empty,
                IsMultiLine = true,
                // The buffer is a method body, so multi-line content is expected;
                // raise the line cap well above the expression-editor default.
                MaxLines = int.MaxValue,
                IsPopup = true,
                Header = prelude,
                Footer = postscript,
                VariablesSession = null,
                Watermark = config.Watermark,
                WatermarkAtTop = true,
                IsEnabled = true,
            });
        }
        finally
        {
            _suppressTextChange = false;
        }
    }

    private void CreateInstance(CodeEditorHostConfig config)
    {
        var setup = new EditorSetupArgs
        {
            ExpressionLanguage = ToExpressionLanguage(config.LanguageId),
            // No variables management and no advanced tool windows; keep the instance lean.
            SupportsVariablesManagement = false,
            SupportsAdvancedToolWindows = false,
            // The widget's Text is a method body, not a single expression.
            UseCodeEditorLanguage = true,
        };

        _instance = _instanceFactory(setup);

        // Attached once per instance, since CreateInstance runs only when no instance exists.
        SyntaxEditorCutBehavior.Attach(_instance.Editor);

        _instance.TextChanged += OnInstanceTextChanged;
        _instance.TextCommitted += OnInstanceTextCommitted;
    }

    /// <inheritdoc />
    public string GetText() => _instance?.Editor.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline) ?? string.Empty;

    /// <inheritdoc />
    public void SetText(string text)
    {
        if (_instance is null)
        {
            return;
        }

        _suppressTextChange = true;
        try
        {
            // Null is turned into an empty document rather than passed to the editor.
            _instance.Editor.Document.SetText(TextChangeTypes.Custom, text ?? string.Empty);
        }
        finally
        {
            _suppressTextChange = false;
        }
    }

    private void OnInstanceTextChanged(object sender, EventArgs e)
    {
        if (_suppressTextChange)
        {
            return;
        }

        // Only edits made outside Open and SetText reach subscribers.
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnInstanceTextCommitted(object sender, EventArgs e)
    {
        TextCommitted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Any id not in this list, including null, falls back to C#.
    /// </summary>
    private static ExpressionLanguage ToExpressionLanguage(string languageId)
        => string.Equals(languageId, "vbnet", StringComparison.OrdinalIgnoreCase)
           || string.Equals(languageId, "vb", StringComparison.OrdinalIgnoreCase)
           || string.Equals(languageId, "vb.net", StringComparison.OrdinalIgnoreCase)
           || string.Equals(languageId, "visualbasic", StringComparison.OrdinalIgnoreCase)
            ? ExpressionLanguage.VisualBasic
            : ExpressionLanguage.CSharp;

    /// <inheritdoc />
    public void Dispose()
    {
        if (_instance is not null)
        {
            _instance.TextChanged -= OnInstanceTextChanged;
            _instance.TextCommitted -= OnInstanceTextCommitted;
            // Handlers are removed before Unload so no event from the unloading instance reaches
            // this host.
            _instance.Unload();
            _instance = null;
        }
    }
}
