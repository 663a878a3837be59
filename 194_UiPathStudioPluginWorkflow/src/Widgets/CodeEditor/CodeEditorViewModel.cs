using System;
using System.Threading.Tasks;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Extensions;
using TaskExtensions = UiPath.Shared.Threading.TaskExtensions;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// ViewModel of the code editor popup.
///
/// The bound <see cref="Code" /> property is what the host editor displays and edits.
/// Lifecycle: on construction, it asynchronously pulls the raw source from the widget
/// (via <see cref="ViewModelValueSerializer.SerializeValue" />) and assigns it to
/// <see cref="Code" />. When the user saves, the buffer is pushed back through
/// <see cref="IWidgetViewModel.SetValue" /> and <see cref="RequestClose" /> is raised.
/// </summary>
internal sealed class CodeEditorViewModel : NotifyPropertyChangedImpl, ICodeEditorViewModel
{
    private readonly IWidgetViewModel _widgetViewModel;
    private bool _isReadOnly;

    /// <summary>True while the view model itself is writing or reloading the value.</summary>
    private bool _isSyncing;

    /// <summary>
    /// Starts empty rather than null so bindings see a string before InitializeAsync finishes; that
    /// load is fire-and-forget, so Code may still be empty right after construction.
    /// </summary>
    private string _code = string.Empty;
    private string _languageId = "csharp";

    public CodeEditorViewModel(IWidgetViewModel widgetViewModel, ICommandFactory commandFactory)
    {
        _widgetViewModel = widgetViewModel ?? throw new ArgumentNullException(nameof(widgetViewModel));

        ActivityDisplayName = _widgetViewModel.ModelItem?.GetDisplayName() ?? string.Empty;
        PropertyDisplayName = _widgetViewModel.DisplayName ?? string.Empty;
        PropertyDescription = _widgetViewModel.Description ?? string.Empty;
        Placeholder = _widgetViewModel.Placeholder ?? string.Empty;

        // Save is enabled only while IsReadOnly is false; the factory is given CanSave as the
        // predicate, so any re-evaluation comes from the command itself.
        SaveCommand = commandFactory.CreateTaskCommand(SaveAndClose, CanSave);

        // The subscription is removed in Dispose; without that call the widget keeps this view
        // model alive through the handler.
        _widgetViewModel.ValueChanged += OnWidgetValueChanged;
        // The constructor returns before the value is loaded, and exceptions from the load are not
        // observed here.
        TaskExtensions.DoNotAwait(InitializeAsync());
    }

    #region Bindable properties

    public string Code
    {
        get => _code;
        set => SetIfChanged(value, ref _code);
    }

    public string LanguageId
    {
        get => _languageId;
        set => SetIfChanged(value, ref _languageId);
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetIfChanged(value, ref _isReadOnly);
    }

    public string ActivityDisplayName { get; }

    public string PropertyDisplayName { get; }

    public bool IsPropertyDisplayNameAvailable =>
        !string.IsNullOrEmpty(ActivityDisplayName) && !string.IsNullOrEmpty(PropertyDisplayName);

    public string PropertyDescription { get; }

    public bool IsPropertyDescriptionAvailable => !string.IsNullOrEmpty(PropertyDescription);

    public string Placeholder { get; }

    public ICommandBase SaveCommand { get; }

    #endregion

    /// <summary>Raised by <see cref="SaveAndClose"/> to ask the host window to close itself.</summary>
    public event EventHandler? RequestClose;

    /// <summary>
    /// Writes the current <see cref="Code" /> buffer back to the underlying widget.
    /// </summary>
    public async Task Save()
    {
        // The flag must be set before SetValue so the ValueChanged raised by our own write is
        // ignored in OnWidgetValueChanged rather than triggering a reload.
        _isSyncing = true;
        try
        {
            await _widgetViewModel.SetValue(Code, false, true);
        }
        finally
        {
            // Reset in finally so a failed SetValue does not leave external changes permanently
            // ignored.
            _isSyncing = false;
        }
    }

    private bool CanSave() => !IsReadOnly;

    private async Task SaveAndClose()
    {
        await Save();
        // Raised only after Save completes; if Save throws, the window stays open.
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    #region Internal

    private async Task InitializeAsync()
    {
        _isSyncing = true;
        try
        {
            var serialized = await ViewModelValueSerializer.SerializeValue(_widgetViewModel);
            // A null serialization becomes an empty buffer so Code is never null.
            Code = serialized ?? string.Empty;
        }
        finally
        {
            _isSyncing = false;
        }
    }

    /// <summary>
    /// Keeps <see cref="Code" /> in sync with the widget if the widget's value changes
    /// from elsewhere. Skipped during our own <see cref="Save" /> to prevent a save/reload loop.
    /// </summary>
    private void OnWidgetValueChanged(object? sender, EventArgs e)
    {
        // Covers the initial load, reloads and our own saves; a change from elsewhere during those
        // windows is dropped, not queued.
        if (_isSyncing)
        {
            return;
        }

        TaskExtensions.DoNotAwait(ReloadAsync());
    }

    private async Task ReloadAsync()
    {
        _isSyncing = true;
        try
        {
            var serialized = await ViewModelValueSerializer.SerializeValue(_widgetViewModel);
            // Replaces the buffer wholesale, so unsaved edits in Code are overwritten when the
            // widget changes from elsewhere.
            Code = serialized ?? string.Empty;
        }
        finally
        {
            _isSyncing = false;
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _widgetViewModel.ValueChanged -= OnWidgetValueChanged;
    }

    #endregion
}
