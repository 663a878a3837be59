/*
 * Shows a set of base64-encoded images one at a time and keeps the current position in sync with
 * the shared images source that supplied them. The constructor copies the source's image array and
 * its starting index. The next and previous commands only change Index. When SetIfChanged reports
 * a change, the Index setter refreshes the shown image and the "n / total" title, re-evaluates
 * both commands, raises IndexChangedEvent and writes the new position back to the source.
 */
using System;
using System.Windows.Input;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Contracts;

namespace UiPath.ClipboardAI.ViewModels;

internal class ImageViewerViewModel : BaseModel, IImageViewerWindowViewModel
{
    private readonly IUiDpiService _uiDpiService;
    private readonly string[] _images;
    private int _index;
    private readonly Command _nextCommand;
    private readonly Command _prevCommand;
    private readonly IImagesSource _imagesSource;

    public ImageViewerViewModel(IImageViewerSourceProvider provider) : this(provider, ServiceResolver.Get<IUiDpiService>()) 
    {
    }

    public ImageViewerViewModel(IImageViewerSourceProvider provider, IUiDpiService dpiService)
    {
        // Any null link in the chain or an empty array throws, and an empty array also raises
        // ArgumentNullException, so later code can assume there is at least one image.
        if ((provider?.ImagesSource?.Images?.Length ?? 0) == 0)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        _uiDpiService = dpiService;
        _imagesSource = provider.ImagesSource;
        _images = provider.ImagesSource.Images;
        // Next is enabled only below the last slot: with 3 images, Index 0 and 1 allow it and
        // Index 2 does not. Previous needs Index above 0.
        _nextCommand = new Command(() => Index++, () => Index < _images.Length - 1);
        _prevCommand = new Command(() => Index--, () => Index > 0);
            
        SourceProvider = provider;
        // This is assigned last because the setter uses _imagesSource and both commands, which
        // must already exist.
        Index = provider.ImagesSource.Index;
    }

    public event EventHandler IndexChangedEvent;

    public IWindow Window { get; set; }

    public IImageViewerSourceProvider SourceProvider { get; set; }

    public ICommand NextCommand => _nextCommand;

    public ICommand PrevCommand => _prevCommand;

    /// <summary>
    /// Runs Base64ToByteArray on the string at Index on every read, and no result is kept.
    /// </summary>
    public byte[] CurrentImage => _images[Index].Base64ToByteArray();

    /// <summary>
    /// The title is one-based for display: Index 2 of 5 images shows "3 / 5".
    /// </summary>
    public string Title => $"{Index + 1} / {_images.Length}";
        
    public int Index
    {
        get => _index;
        private set
        {
            // Notifications and the write-back to the shared source happen only when SetIfChanged
            // returns true.
            if (SetIfChanged(value, ref _index))
            {
                NotifyChanges();
                // This writes the position back so the owner of the images source can read where
                // the viewer now is.
                _imagesSource.Index = _index;
            }
        }
    }
        
    private double _contentOpacity = 1;
        
    public double ContentOpacity
    {
        get => _contentOpacity;
        set
        {
            SetIfChanged(value, ref _contentOpacity);
        }
    }
        
    public void ShowDialog() => (Window as IDialogWindow)?.ShowDialog();

    public IScreenInfo GetScreen(nint hwnd) => _uiDpiService.ScreenFromWindow(hwnd, null);

    /// <summary>
    /// Both commands are re-queried, because any move can enable or disable either end.
    /// </summary>
    private void NotifyChanges()
    {
        OnPropertyChanged(nameof(CurrentImage));
        OnPropertyChanged(nameof(Title));
        _nextCommand.RaiseCanExecuteChanged();
        _prevCommand.RaiseCanExecuteChanged();
        IndexChangedEvent?.Invoke(this, EventArgs.Empty);
    }
}
