/*
 * Backs the ribbon's source preview. It holds a preview of the schema provider's current source
 * and rebuilds it whenever the source schema changes. Commands open and close the popup, and the
 * page-range command only raises ChangePageRangeRequested for a listener to act on. IsOpen raises
 * Opened or Closed on every assignment, and disposing unsubscribes and disposes the current
 * preview.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal class SourcePreviewViewModel : BaseViewModel, ISourcePreviewViewModel
{
    private readonly ISchemaProvider _schemaProvider;
    private readonly IApplicationIconProvider _applicationIconProvider;
    private readonly IIndicatedDataService _indicatedDataService;
    private bool _isOpen;
    private AppPreviewViewModel _appPreview;

    public SourcePreviewViewModel(
        ISchemaProvider schemaProvider,
        IApplicationIconProvider applicationIconProvider,
        IIndicatedDataService indicatedDataService)
    {
        _schemaProvider = schemaProvider;
        _applicationIconProvider = applicationIconProvider;
        _indicatedDataService = indicatedDataService;
        ChangePageRangeCommand = new Command(ChangePageRange);
        OpenPopupCommand = new Command(OpenPopup);
        ClosePopupCommand = new Command(ClosePopup);
        _schemaProvider.SourceSchemaChanged += OnSourceSchemaChanged;
        // The first preview is built right away, so HasPreview is correct before any change event
        // arrives.
        Refresh();
    }

    public event EventHandler Opened;

    public event EventHandler Closed;

    public event EventHandler ChangePageRangeRequested;

    public ICommand ChangePageRangeCommand { get; }

    public ICommand OpenPopupCommand { get; }

    public ICommand ClosePopupCommand { get; }

    public AppPreviewViewModel AppPreview
    {
        get => _appPreview;
        set
        {
            // The outgoing preview is disposed before the swap, so this view model owns each
            // preview it holds. HasPreview is announced only when the reference actually changes.
            AppPreview?.Dispose();
            if (SetIfChanged(value, ref _appPreview))
            {
                OnPropertyChanged(nameof(HasPreview));
            }
        }
    }

    public bool HasPreview => AppPreview is not null;

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            // The result is ignored, so Opened or Closed fires on every assignment.
            _ = SetIfChanged(value, ref _isOpen);

            if (_isOpen)
            {
                Opened?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public Task NotifyDeactivateAsync()
    {
        IsOpen = false;
        return Task.CompletedTask;
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        // Unsubscribing stops further Refresh calls from building new previews after disposal.
        _schemaProvider.SourceSchemaChanged -= OnSourceSchemaChanged;
        AppPreview?.Dispose();
    }

    private void Refresh()
    {
        var source = _schemaProvider.Source;

        if (source is null)
        {
            // With no source there is no preview: the old preview is disposed and HasPreview turns
            // false.
            AppPreview = null;
            return;
        }

        // A fresh preview is made from the source's indicated data on every refresh, even if the
        // source is unchanged.
        AppPreview = new AppPreviewViewModel(_applicationIconProvider, _indicatedDataService, _schemaProvider.Source?.IndicateData);
    }

    private void ChangePageRange()
    {
        // This only raises the event; whoever listens changes the page range.
        ChangePageRangeRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OpenPopup()
    {
        IsOpen = true;
    }

    private void ClosePopup()
    {
        IsOpen = false;
    }

    private void OnSourceSchemaChanged(object sender, EventArgs e)
    {
        Refresh();
    }
}
