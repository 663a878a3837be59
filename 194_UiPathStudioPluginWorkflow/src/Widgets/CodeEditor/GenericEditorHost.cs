using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Views;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using TaskExtensions = UiPath.Shared.Threading.TaskExtensions;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Host adapter for the generic code editor. Builds an Actipro syntax editor,
/// loads its contents from the configuration, and applies the syntax language
/// and watermark asynchronously.
/// </summary>
internal sealed class GenericEditorHost : ICodeEditorHost
{
    private readonly ISyntaxLanguageRegistry _languageRegistry;

    private SyntaxEditor _editor;
    private bool _suppressTextChange;
    private int _openVersion;

    public GenericEditorHost(ISyntaxLanguageRegistry languageRegistry)
    {
        _languageRegistry = languageRegistry ?? throw new ArgumentNullException(nameof(languageRegistry));
    }

    /// <inheritdoc />
    public SyntaxEditor Editor => _editor;

    /// <inheritdoc />
    public FrameworkElement HostControl => _editor;

    /// <inheritdoc />
    public event EventHandler TextChanged;

    /// <inheritdoc />
    public event EventHandler TextCommitted;

    /// <inheritdoc />
    public void Open(CodeEditorHostConfig config)
    {
        if (_editor is null)
        {
            // The editor is built once and reused across Open calls; handlers are attached only
            // here, so they are never doubled.
            _editor = new SyntaxEditor
            {
                // The flyout window provides its own border and padding.
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,

                // Splitting is of no use in a single-document popup.
                CanSplitHorizontally = false,
            };

            SyntaxEditorCutBehavior.Attach(_editor);

            _editor.Document.TextChanged += OnDocumentTextChanged;
            _editor.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
        }

        _suppressTextChange = true;
        try
        {
            // Loading text is not reported as a user edit.
            _editor.Document.SetText(config.Text ?? string.Empty);
        }
        finally
        {
            _suppressTextChange = false;
        }

        var language = config.LanguageId;
        var watermark = config.Watermark;
        // Each Open gets a new version; only the latest pending ApplyLanguageAsync is allowed to
        // apply its result. For example, Open twice gives versions 1 and 2, and the continuation
        // for 1 returns early.
        var version = ++_openVersion;
        // Language and watermark arrive later, so the text briefly shows with the previous or
        // default language.
        TaskExtensions.DoNotAwait(ApplyLanguageAsync(language, watermark, version));
    }

    private async Task ApplyLanguageAsync(string languageId, string watermark, int version)
    {
        // A null language from the registry falls back to plain text, so the code below always has
        // a language.
        var language = await _languageRegistry.GetLanguageAsync(languageId)
            ?? _languageRegistry.PlainTextLanguage;

        // Bail out if the editor was torn down or the caller re-targeted
        // this host while we awaited the language provider.
        if (_editor is null || version != _openVersion)
        {
            return;
        }

        // Register the watermark adornment manager provider on the language's own
        // service container if it is not there yet, so the watermark lookup succeeds.
        if (language.GetService<AdornmentManagerProvider<WatermarkAdornerManager>>() is null)
        {
            // Registration mutates the language instance itself, so it persists for other editors
            // sharing that language.
            language.RegisterService(
                new AdornmentManagerProvider<WatermarkAdornerManager>(typeof(WatermarkAdornerManager)));
        }

        // The language is set before ApplyWatermark because the adornment manager is looked up
        // through it.
        _editor.Document.Language = language;
        ApplyWatermark(language, watermark);
    }

    private void ApplyWatermark(ISyntaxLanguage language, string watermark)
    {
        var view = _editor?.ActiveView;
        // With no active view yet, the watermark is silently skipped for this Open.
        if (view is null)
        {
            return;
        }

        // The adornment manager is resolved through the language that was just applied.
        if (language.GetService<AdornmentManagerProvider<WatermarkAdornerManager>>()
                ?.GetAdornmentManager(view)
            is not WatermarkAdornerManager watermarkMgr)
        {
            return;
        }

        watermarkMgr.AlignToTop = true;
        // A null watermark clears it rather than leaving a previous one.
        watermarkMgr.SetWatermark(watermark ?? string.Empty);
    }

    /// <inheritdoc />
    public string GetText()
        => _editor?.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline) ?? string.Empty;

    /// <inheritdoc />
    public void SetText(string text)
    {
        if (_editor is null)
        {
            return;
        }

        _suppressTextChange = true;
        try
        {
            _editor.Document.SetText(TextChangeTypes.Custom, text ?? string.Empty);
        }
        finally
        {
            _suppressTextChange = false;
        }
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
        // Losing keyboard focus counts as a commit.
        if (e.NewValue is bool v && !v)
        {
            // Fires only on losing focus, never on gaining it.
            TextCommitted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Bumping the version makes pending ApplyLanguageAsync continuations no-op
        // when they resume.
        _openVersion++;

        if (_editor is not null)
        {
            _editor.Document.TextChanged -= OnDocumentTextChanged;
            _editor.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
            // The editor is not unloaded here; only its handlers are removed and the reference
            // dropped.
            _editor = null;
        }
    }
}
