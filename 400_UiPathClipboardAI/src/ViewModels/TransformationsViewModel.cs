/*
 * Holds the transformation command for one source element, together with the editor state: whether
 * editing is on, whether the suggestion popup, the transformations button and the help link are
 * visible. RefreshTransformationAsync sends the command to the source entry view model only when
 * it differs from the last one sent, compared trimmed, formatted and ignoring case, and only when
 * the element has an identifier, unless the call is forced. The help command opens the tutorial
 * and increments a watched count in user settings, and the help link shows while that count is
 * below two.
 */
using System.Windows.Input;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels;

internal class TransformationsViewModel : BaseViewModel
{
    private const int TransformationCharacterNumber = 3;

    private readonly SchemaMatchingViewModel _schemaMatchingViewModel;

    private readonly BaseSourceEntryViewModel _sourceEntryViewModel;

    private ISchemaElement _element;

    private string _transformationCommand;

    /// <summary>
    /// The last command sent; IsCurrentTransformationCommandModified compares against it.
    /// </summary>
    private string _lastExecutedTransformationCommand;

    private bool _isEditingTransformation;

    private bool _isTransformationPopupVisible;

    /// <summary>
    /// Set by ForceCloseTransformationPopup to keep the popup hidden while typing, until the
    /// editing state is set again.
    /// </summary>
    private bool _dontShowTransformationPopup;

    private bool _showTransformationsButton;

    private bool _showHelpCommand;

    public ICommand EnableTransformationCommand { get; }

    public ICommand HelpCommand { get; }

    public bool ShowHelpCommand
    {
        get
        {
            return _showHelpCommand;
        }
        set
        {
            SetIfChanged(value, ref _showHelpCommand, "ShowHelpCommand");
        }
    }

    /// <summary>
    /// Re-read from user settings each time it is evaluated.
    /// </summary>
    public bool ShowTransformationsVideo => _schemaMatchingViewModel.UserSettingsProvider.UserSettings.WatchedTransformationsVideoTutorialCount < 2;

    public string TransformationCommand
    {
        get
        {
            return _transformationCommand;
        }
        set
        {
            SetIfChanged(value, ref _transformationCommand, "TransformationCommand");
        }
    }

    /// <summary>
    /// For example, " Summarise " against "summarise" counts as unmodified.
    /// </summary>
    public bool IsCurrentTransformationCommandModified => ValueModified(TransformationCommand, _lastExecutedTransformationCommand);

    public bool CanBeTransformed
    {
        get
        {
            ISchemaElement element = _element;
            string obj = ((element != null) ? element.GetIdentifier() : null);
            return !string.IsNullOrWhiteSpace(obj);
        }
    }

    public bool IsEditingTransformation
    {
        get
        {
            return _isEditingTransformation;
        }
        set
        {
            SetIfChanged(value, ref _isEditingTransformation, "IsEditingTransformation");
            // Runs even when the value is unchanged, so it also clears a forced close.
            RefreshTransformationPopupVisibility();
        }
    }

    public bool IsTransformationPopupVisible
    {
        get
        {
            return _isTransformationPopupVisible;
        }
        set
        {
            SetIfChanged(value, ref _isTransformationPopupVisible, "IsTransformationPopupVisible");
        }
    }

    public bool ShowTransformationsButton
    {
        get
        {
            return _showTransformationsButton;
        }
        set
        {
            SetIfChanged(value, ref _showTransformationsButton, "ShowTransformationsButton");
        }
    }

    public string ValueBeforeTransformation => _element?.RawValue;

    public string[] SuggestedTransformations => new[] { "MM-DD-YY to DD/MM/YYYY", "meters to miles", "USD to EUR", "Get street", "Is this address in Ohio", "Summarise" };

    public TransformationsViewModel(ISchemaElement element, BaseSourceEntryViewModel sourceEntryViewModel, SchemaMatchingViewModel schemaMatchingViewModel)
    {
        _element = element;
        _sourceEntryViewModel = sourceEntryViewModel;
        _schemaMatchingViewModel = schemaMatchingViewModel;
        EnableTransformationCommand = new Command(delegate
        {
            IsEditingTransformation = true;
        });
        _showHelpCommand = ShowTransformationsVideo;
        HelpCommand = new Command(delegate
        {
            schemaMatchingViewModel.HelpCommand.Execute("Transformations");
            // The settings update is started but not awaited.
            schemaMatchingViewModel.UserSettingsProvider.UpdateAsync(delegate(UserSettings s)
            {
                s.WatchedTransformationsVideoTutorialCount++;
            });
            ShowHelpCommand = ShowTransformationsVideo;
        });
        // With no element, the command stays unset and the button stays hidden until SetElement
        // supplies an element.
        if (element != null)
        {
            _transformationCommand = _element.Transformation;
            _showTransformationsButton = true;
        }
    }

    /// <summary>
    /// Leaves the command untouched; a null element clears the value but does not hide the button.
    /// </summary>
    public void SetElement(ISchemaElement element)
    {
        _element = element;
        if (_element != null)
        {
            ShowTransformationsButton = true;
        }
        OnPropertyChanged("ValueBeforeTransformation");
    }

    public void ForceCloseTransformationPopup()
    {
        _dontShowTransformationPopup = true;
        IsTransformationPopupVisible = false;
    }

    /// <summary>
    /// Shown while editing and not force-closed, for text of at most three characters; "USD" shows
    /// the popup and "USD " hides it.
    /// </summary>
    public void RefreshTransformationPopupVisibility(string newText)
    {
        IsTransformationPopupVisible = IsEditingTransformation && !_dontShowTransformationPopup && newText.Length <= 3;
    }

    public async Task RefreshTransformationAsync(bool forceTransform = false)
    {
        // Skips when there is no element; unforced calls also skip an unchanged command or an
        // element without an identifier. The last-executed command is recorded before the await.
        if ((_element == null) || (!forceTransform && (!IsCurrentTransformationCommandModified || !CanBeTransformed)))
        {
            return;
        }
        UpdateLastExecutedTransformationCommand();
        await _sourceEntryViewModel.RefreshTransformationAsync(new SchemaElementTransformation(_element, TransformationCommand));
    }

    private void UpdateLastExecutedTransformationCommand()
    {
        _lastExecutedTransformationCommand = TransformationCommand;
    }

    private void RefreshTransformationPopupVisibility()
    {
        // Clears the forced close; a null command counts as short, so the popup shows whenever
        // editing is on.
        _dontShowTransformationPopup = false;
        IsTransformationPopupVisible = IsEditingTransformation && !(TransformationCommand?.Length > 3);
    }

    private bool ValueModified(string firstValue, string secondValue)
    {
        return !string.Equals(firstValue?.Trim().FormatValue(), secondValue?.Trim().FormatValue(), StringComparison.CurrentCultureIgnoreCase);
    }
}
