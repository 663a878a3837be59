/*
 * Lets the user edit a page range as two text fields, validates it on every change, and on
 * confirmation hands it to the wizard manager as the new source range. Pages are shown one-based
 * while the source range is zero-based, so activation adds one and confirmation subtracts one.
 * Each edit re-queries the Confirm command and replaces the dynamic island text with a validation
 * error, a hint for long ranges, or the default prompt. The last valid pair of numbers is kept in
 * integer fields that validation updates, and Confirm reads those.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps;

internal class RangeRibbonToolbarStepViewModel : BaseRibbonToolbarStepViewModel
{
    /// <summary>
    /// Ranges longer than this fail validation, for example pages 1 to 16.
    /// </summary>
    private const int MaxPageRangeSize = 15;
    /// <summary>
    /// Valid ranges longer than this only show a hint, for example pages 1 to 8.
    /// </summary>
    private const int SuggestedMaxRangeSize = 7;
    private readonly IWizardManager _wizardManager;
    private readonly ISchemaProvider _schemaProvider;
    private readonly Command _confirmCommand;
    private string _startPage;
    private string _endPage;
    /// <summary>
    /// One-based copies of the last range that passed validation.
    /// </summary>
    private int _intStartPage;
    private int _intEndPage;

    public RangeRibbonToolbarStepViewModel(IWizardManager wizardManager, ISchemaProvider schemaProvider)
    {
        _wizardManager = wizardManager;
        _schemaProvider = schemaProvider;
        _confirmCommand = new Command(Confirm, CanConfirm);
        CancelCommand = new Command(Deactivate);
    }

    public string StartPage
    {
        get => _startPage;
        set
        {
            if (SetIfChanged(value, ref _startPage))
            {
                OnRangeChanged();
            }
        }
    }

    public string EndPage
    {
        get => _endPage;
        set
        {
            if (SetIfChanged(value, ref _endPage))
            {
                OnRangeChanged();
            }
        }
    }

    public int MaxPage { get; private set; }

    public ICommand CancelCommand { get; }

    public ICommand ConfirmCommand => _confirmCommand;

    public override RibbonToolbarStep Type => RibbonToolbarStep.Range;

    protected override Task OnActivateAsync()
    {
        if (_schemaProvider.Source?.IndicateData?.FilePageRange == null)
        {
            // Thrown directly, not through the returned task, because the method is not async.
            throw new InvalidOperationException("No file page range provided.");
        }
        else
        {
            // A source range of 0 to 2 is shown as pages 1 to 3.
            _intStartPage = _schemaProvider.Source.IndicateData.FilePageRange.StartPage + 1;
            _intEndPage = _schemaProvider.Source.IndicateData.FilePageRange.EndPage + 1;

            StartPage = _intStartPage.ToString();
            EndPage = _intEndPage.ToString();
            MaxPage = _schemaProvider.Source.IndicateData.FilePageMaxCount;

            // The setters above validate before MaxPage is assigned, and skip validation when the
            // text is unchanged, so validation runs again here with all three values in place.
            OnRangeChanged();
        }

        return base.OnActivateAsync();
    }

    private void OnRangeChanged()
    {
        _confirmCommand.RaiseCanExecuteChanged();

        RefreshHelpMessage();
    }

    private void RefreshHelpMessage()
    {
        var message = GetValidationMessage();

        if (!string.IsNullOrWhiteSpace(message))
        {
            ShowMessage(new RibbonDynamicIslandRequest
            {
                Message = message
            });
        }
        else if (_intEndPage - _intStartPage + 1 > SuggestedMaxRangeSize)
        {
            ShowMessage(new RibbonDynamicIslandRequest
            {
                Message = string.Format(UiPath_ClipboardAI.SelectingOverXPagesMightImpactPerformance, SuggestedMaxRangeSize)
            });
        }
        else
        {
            ShowMessage(new RibbonDynamicIslandRequest
            {
                Message = UiPath_ClipboardAI.SpecifyThePageRangeToCopy
            });
        }
    }

    private string GetValidationMessage()
    {
        // Text that is not a number, or is empty, fails before any range check.
        if (!int.TryParse(StartPage, out var startPage) || !int.TryParse(EndPage, out var endPage))
        {
            return UiPath_ClipboardAI.PleaseInsertNumericValues;
        }
        else if (startPage <= 0)
        {
            return UiPath_ClipboardAI.RangeValidationPositiveNumbers;
        }
        else if (endPage <= 0)
        {
            return UiPath_ClipboardAI.RangeValidationPositiveNumbers;
        }
        else if (startPage > endPage)
        {
            return UiPath_ClipboardAI.RangeValidationOrderOfPages;
        }
        else if (endPage > MaxPage)
        {
            // With MaxPage 1 the singular text is used; otherwise the count is formatted, for
            // example 12 pages.
            var maxPageInfo = MaxPage == 1 ? UiPath_ClipboardAI.OnePage : string.Format(UiPath_ClipboardAI.XPages, MaxPage);

            return string.Format(UiPath_ClipboardAI.RangeValidationExceedingPageCount, maxPageInfo);
        }
        else if (endPage - startPage + 1 > MaxPageRangeSize)
        {
            return string.Format(UiPath_ClipboardAI.RangeValidationMaxNumberOfPages, MaxPageRangeSize);
        }
        else
        {
            // Only a range that passes every check is stored; invalid input leaves the previous
            // values.
            _intStartPage = startPage;
            _intEndPage = endPage;

            return null;
        }
    }

    /// <summary>
    /// Called by the command system as well; each call re-runs validation and may update the stored
    /// range.
    /// </summary>
    private bool CanConfirm() => string.IsNullOrWhiteSpace(GetValidationMessage());

    private void Confirm()
    {
        // Converts back to zero-based, for example pages 3 to 5 become 2 to 4.
        var newRange = new FilePageRange(
            Math.Max(_intStartPage - 1, 0),
            Math.Max(_intEndPage - 1, 0));
        // The range change is not awaited, so the step asks to deactivate without waiting for it.
        _wizardManager.ChangeSourceRangeAsync(newRange).DoNotAwait();
        Deactivate();
    }
}
